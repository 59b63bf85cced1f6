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
        /// <summary>
        /// Disposing the reader also closes source, so the stream cannot be read again afterward.
        /// </summary>
        public static async Task<string> GetClientPostStringAsync(this Stream source)
        {
            using var reader = new StreamReader(source, Encoding.UTF8);
            return await reader.ReadToEndAsync();
        }

        /// <summary>
        /// Creates every missing folder on the path; nothing happens when it already exists or when
        /// file has no directory part.
        /// </summary>
        public static void CreateFileDirectory(string file)
        {
            var directoryName = Path.GetDirectoryName(file);
            if (directoryName != null)
                Directory.CreateDirectory(directoryName);
        }

        public static string AppFolderPath
        {
            get
            {
                var uriPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
                if (uriPath is null)
                    return null;

                // CodeBase is a file URI, and GetDirectoryName keeps its scheme; the six dropped
                // characters are that prefix, e.g. file:\C:\app becomes C:\app.
                var uri = uriPath.Substring(6, uriPath.Length - 6);
                
                return uri;


            }
        }

        public static List<string> GetDirectoryFileNames(string folderPath, string fileNamePattern = null, string searchPattern = "*.*")
        {

            // A missing folder throws rather than giving an empty list.
            if (!Directory.Exists(folderPath))
                throw new DirectoryNotFoundException(folderPath);

            var fileNames = Directory.GetFiles(folderPath, searchPattern, SearchOption.TopDirectoryOnly).ToList();

            if (fileNamePattern.HasValue())
            {


                fileNames = fileNames.Where(f =>
                {
                    const string isNumberFilePattern = @"[0-9]{3}\.xls$";
                    return f.IsPattern(isNumberFilePattern);
                }).ToList();


            }

            // Sorted by full path with the default culture-aware string comparer.
            return fileNames.OrderBy(s => s).ToList();


        }


    }
}
