using System;
using System.IO;

namespace WF.SDK.Common
{
    public static class FileHelper
    {
        /// <summary>
        /// Deletes the files in folder (and its subfolders when recursive) last written before
        /// olderThan. A missing folder is a no-op; a file that can't be deleted is skipped.
        /// </summary>
        public static void DeleteOldFiles_Fast(string folder, DateTime olderThan, bool recursive)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return;

            var option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            foreach (var file in new DirectoryInfo(folder).EnumerateFiles("*", option))
            {
                try
                {
                    if (file.LastWriteTime < olderThan) file.Delete();
                }
                catch
                {
                    // in use or already gone: the next run tries again
                }
            }
        }
    }
}
