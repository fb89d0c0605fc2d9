using System;
using System.Collections.Generic;
using System.IO;

namespace LANNOTRA
{
    //====================================================================
    //  Name: Log
    //  Function: a text file of lines (the logger's CSV reports and its
    //            saved command list); a header is written only into a new
    //            or overwritten file
    //  Input: folder (empty, or ending with a separator), fileName
    //====================================================================
    public class Log
    {
        private string folder;
        private string path;
        private StreamWriter writer;

        public Log(string folder, string fileName)
        {
            this.folder = folder;
            path = folder + fileName;
        }

        public void OpenAppend(string header)
        {
            try
            {
                FileUtil.MKDir(folder);
                bool isNew = !File.Exists(path);
                writer = new StreamWriter(path, true);
                if (isNew)
                {
                    writer.WriteLine(header);
                }
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Open log " + path);
            }
        }

        public void Append(string line, bool flush)
        {
            if (writer != null)
            {
                writer.WriteLine(line);
                if (flush)
                {
                    writer.Flush();
                }
            }
        }

        public void CloseAppend()
        {
            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
        }

        public void OpenOverwrite(string header)
        {
            try
            {
                FileUtil.MKDir(folder);
                writer = new StreamWriter(path, false);
                writer.WriteLine(header);
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Open log " + path);
            }
        }

        // writes the lines after the header and closes the file
        public void Overwrite(List<string> lines)
        {
            foreach (string line in lines)
            {
                Append(line, false);
            }
            CloseAppend();
        }

        //====================================================================
        //  Name: ReadAll()
        //  Function: read the file's lines
        //  Input: count: lines to read, -1 for all
        //         separator: trailing separators are cut from each line
        //         firstLine: lines before it are skipped
        //         skipEmpty: leave out empty lines
        //  Return: the lines; none when the file can not be read
        //====================================================================
        public List<string> ReadAll(int count, char separator, int firstLine, bool skipEmpty)
        {
            List<string> lines = new List<string>();
            try
            {
                string[] all = File.ReadAllLines(path);
                for (int i = firstLine; i < all.Length && (count < 0 || lines.Count < count); i++)
                {
                    string line = all[i].TrimEnd(separator);
                    if (!skipEmpty || line != string.Empty)
                    {
                        lines.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Read log " + path);
            }
            return lines;
        }
    }
}
