/*
 * Unit tests for the file and stream helpers. Each test class instance gets its own temporary
 * folder under a random name; xUnit builds a fresh instance per test and calls Dispose afterwards,
 * which deletes the folder and everything in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Cherry.Extension.Tests
{
    public class IoTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cherry-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Creates the folder on first use, writes each file with its own name as content, and
        /// returns full paths in the order given.
        /// </summary>
        private string[] MakeFiles(params string[] names)
        {
            Directory.CreateDirectory(_folder);
            foreach (var name in names)
                File.WriteAllText(Path.Combine(_folder, name), name);
            return names.Select(n => Path.Combine(_folder, n)).ToArray();
        }

        [Fact]
        public async Task GetClientPostStringAsync_ReadsBody()
        {
            // The é and the line break check that the body is decoded as UTF-8 and returned
            // unchanged.
            const string body = "name=café\nqty=2";
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(body));
            Assert.Equal(body, await stream.GetClientPostStringAsync());
        }

        [Fact]
        public void CreateFileDirectory_CreatesEveryMissingFolder()
        {
            IoExt.CreateFileDirectory(Path.Combine(_folder, "x", "y", "z.txt"));
            Assert.True(Directory.Exists(Path.Combine(_folder, "x", "y")));
        }

        [Fact]
        public void CreateFileDirectory_DoesNothingForBareFileName()
        {
            // A bare file name has no directory part, so the count of folders in the working
            // directory must not change.
            var before = Directory.GetDirectories(Directory.GetCurrentDirectory()).Length;
            IoExt.CreateFileDirectory("report.txt");
            Assert.Equal(before, Directory.GetDirectories(Directory.GetCurrentDirectory()).Length);
        }

        [Fact]
        public void AppFolderPath_IsLibraryFolder()
        {
            Assert.Equal(Path.GetDirectoryName(typeof(IoExt).Assembly.Location), IoExt.AppFolderPath);
        }

        [Fact]
        public void GetDirectoryFileNames_ListsAllFilesSorted()
        {
            var files = MakeFiles("c.csv", "001.xls", "b.txt");
            Assert.Equal(files.OrderBy(f => f), IoExt.GetDirectoryFileNames(_folder));
        }

        [Fact]
        public void GetDirectoryFileNames_FiltersByCallersPatternAndRefusesMissingFolder()
        {
            var files = MakeFiles("001.xls", "c.csv", "b.txt", "a.csv");
            // Files are filtered by the caller's regular expression and come back sorted, so a.csv
            // (index 3) precedes c.csv (index 1).
            Assert.Equal(new[] { files[3], files[1] }, IoExt.GetDirectoryFileNames(_folder, @"\.csv$"));
            Assert.Throws<DirectoryNotFoundException>(() => IoExt.GetDirectoryFileNames(Path.Combine(_folder, "missing")));
        }
    }
}
