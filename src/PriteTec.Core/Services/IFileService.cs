/*
 * File access contract: open, save, list by pattern, check existence and remove reports.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriteTec.Core.Services;

public interface IFileService
{
    void OpenFileInDefaultApp(string path);
    Task SaveFile(string path, byte[] data);
    void RemoveReport(string path, string fileName);
    bool FileExists(string path);
    List<string> GetFiles(string path, string pattern);
    /// <summary>
    /// Returns the creation time in UTC for the given path.
    /// </summary>
    DateTime GetFileCreatedOnUtc(string reportPath);
}
