/*
 * File-system helpers; DeleteFile reports failures through EventCenter instead of throwing.
 */
using System;
using System.IO;

namespace LANNOTRA
{
    public static class FileUtil
    {
        // the program's folder, ending with a separator
        public static string GetAppPath()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            // A separator is added only when it is missing, so callers can append a file name
            // directly.
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        public static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Delete file " + path);
            }
        }

        public static void MKDir(string path)
        {
            // An empty path is skipped because CreateDirectory rejects it; an existing folder is
            // not an error.
            if (path != string.Empty)
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
