/*
 * Wraps file system calls for saving, finding, timing and deleting files. OpenFileInDefaultApp
 * does nothing here and is virtual so platform subclasses can supply it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PriteTec.Core.Services
{
    public class FileServiceBase : IFileService
    {
        public virtual void OpenFileInDefaultApp(string internalPath)
        {
        }

        /// <summary>
        /// Deletes only the first file in Directory.GetFiles order whose full path ends with
        /// fileName, using an ordinal comparison. If nothing matches, nothing happens.
        /// </summary>
        public void RemoveReport(string path, string fileName)
        {
            var reportPath = Directory.GetFiles(path).FirstOrDefault(f => f.EndsWith(fileName, StringComparison.Ordinal));
            if (!string.IsNullOrEmpty(reportPath))
            {
                File.Delete(reportPath);
            }
        }

        public async Task SaveFile(string path, byte[] data)
        {
            await File.WriteAllBytesAsync(path, data);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public List<string> GetFiles(string path,string pattern)
        {
            return Directory.GetFiles(path, pattern).ToList();
        }

        /// <summary>
        /// Returns the creation time in UTC as FileInfo reports it. The path is not checked for
        /// existence.
        /// </summary>
        public DateTime GetFileCreatedOnUtc(string reportPath)
        {
            var fileInfo = new FileInfo(reportPath);
            return fileInfo.CreationTimeUtc;
        }
    }
}
