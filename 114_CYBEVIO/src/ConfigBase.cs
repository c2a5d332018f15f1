/*
 * Reads comma-separated rows from a file in the Config folder under the streaming assets path. A
 * subclass sets FileName and calls OpenConfigFile, which opens the file and consumes its first
 * line. It then calls ReadData repeatedly until it gets null, and finishes with CloseFile.
 */
using UnityEngine;
using System.IO;

public abstract class ConfigBase
{
    /// <summary>
    /// 配置文件名
    /// </summary>
    public string FileName = string.Empty;

    private FileStream fs;
    private StreamReader sr;
    private string ConfigPath
    {
        get { return Application.streamingAssetsPath + "/Config/"; }
    }
    public abstract void Load();

    public bool OpenConfigFile()
    {
        if (FileName == string.Empty)
            return false;

        if (fs == null)
        {
            string filePath = ConfigPath + FileName;
            fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        }

        if (fs != null)
        {
            sr = new StreamReader(fs);
            // The first line is read and thrown away, so it acts as a header; a file with no lines
            // at all makes the open report false.
            if (sr.ReadLine() == null)
            {
                return false;
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    public void CloseFile()
    {
        if (sr != null)
        {
            sr.Close();
        }
        if (fs != null)
        {
            fs.Close();
        }
    }

    public string[] ReadData()
    {
        if (sr != null)
        {
            string line = sr.ReadLine();
            if (line == null)
                return null;
            string[] strArr = line.Split(',');

            // A row must split into exactly 12 fields; "a,b" gives 2 and returns null, which
            // callers cannot tell apart from end of file.
            if (strArr.Length != 12)
                return null;

            return strArr;
        }
        return null;
    }
}
