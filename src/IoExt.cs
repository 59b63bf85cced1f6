/*
 * File-system and stream helpers: read a request body as UTF-8 text, create a file's parent
 * directory, derive the running assembly's folder from its code-base URI, and list a folder's
 * top-level files filtered by a search pattern and an optional name pattern, sorted by path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Cherry.Extension
{
    public static class IoExt
    {
        public static async Task<string> GetClientPostStringAsync(this Stream source)
        {
            // The using declaration disposes the reader, and disposing a StreamReader also closes
            // the source stream.
            using var reader = new StreamReader(source, Encoding.UTF8);
            return await reader.ReadToEndAsync();
        }

        public static void CreateFileDirectory(string file)
        {
            var directoryName = Path.GetDirectoryName(file);
            // CreateDirectory also creates every missing parent folder and does nothing when the
            // folder already exists.
            if (directoryName.HasValue())
                Directory.CreateDirectory(directoryName);
        }

        public static string AppFolderPath
        {
            get
            {
                var uriPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
                if (uriPath is null)
                    return null;

                // CodeBase is a file URI, and GetDirectoryName keeps its scheme; the dropped prefix
                // is file:\ on Windows (file:\C:\app becomes C:\app) and file: elsewhere
                // (file:/app becomes /app).
                var prefixLength = Path.DirectorySeparatorChar == '\\' ? 6 : 5;
                return uriPath.Substring(prefixLength, uriPath.Length - prefixLength);


            }
        }

        public static List<string> GetDirectoryFileNames(string folderPath, string fileNamePattern = null, string searchPattern = "*.*")
        {

            if (!Directory.Exists(folderPath))
                throw new DirectoryNotFoundException(folderPath);

            // Each entry is the folder path as passed joined with the file name, so
            // fileNamePattern is tested against that whole path text, not just the name.
            var fileNames = Directory.GetFiles(folderPath, searchPattern, SearchOption.TopDirectoryOnly).ToList();

            if (fileNamePattern.HasValue())
            {


                fileNames = fileNames.Where(f =>
                {
                    return f.IsPattern(fileNamePattern);
                }).ToList();


            }

            // Sorting uses the default culture-aware string comparison.
            return fileNames.OrderBy(s => s).ToList();


        }


    }
}
