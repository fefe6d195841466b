/*
 * Holds application-wide static settings (install folder, version label, shared document folder,
 * temporary folders and the media chosen for the kiosk) along with helper routines used across the
 * configurator. The helpers reveal a file in Windows Explorer, check that network settings hold
 * dotted IPv4 addresses, and append timestamped entries to text logs in the logs folder under
 * publicDocPath. Every logging method calls ArchiveFile before appending, so a log that has
 * reached its size limit is renamed aside and the new entry starts a fresh file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

using static DataObjects;
using System.Windows;
using Ionic.Zip;
using QRCoder;

/// <summary>
/// Configurator App-Level settings and methods
/// </summary>
public static class AppConfig
{
    // properties
    public static string exePath = Path.GetDirectoryName(System.Reflection.
        Assembly.GetExecutingAssembly().GetName().CodeBase).Replace(@"file:\", "") + @"\"; 
    static System.Version versionObj = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
    public static string version = String.Format("v{0}.{1}.{2}", versionObj.Major, versionObj.Minor, versionObj.Build);
    public static string publicDocPath = @"C:\Users\Public\Documents\Contoso\StoreScan Kiosk Configurator\";
    public static string startingConfigFile = null;
    /// <summary>
    /// Both temp folders sit inside publicDocPath and end with a backslash, so file names can be
    /// appended directly.
    /// </summary>
    public static string tempPath = publicDocPath + @"~loadconfig\";
    public static string tempZipPath = publicDocPath + @"~zipconfig\";
    public static MediaObj scanForPriceImage = null;
    public static MediaObj productBackColorImage = null;
    public static List<MediaObj> slideshowMediaList = new List<MediaObj>();

    /// <summary>
    /// Does nothing for an empty or nonexistent path. Otherwise it starts explorer.exe with
    /// /select,"path", which opens the containing folder with the file highlighted; the quotes keep
    /// a path with spaces as one argument. Disposing the Process object only releases its handle,
    /// and Explorer keeps running.
    /// </summary>
    public static void OpenFileExplorer(string fileAndPath)
    {
        // if file exists    
        if (!String.IsNullOrEmpty(fileAndPath) && File.Exists(fileAndPath))
        {
            using (Process p = new Process())
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = "explorer.exe";

                info.Arguments = new StringBuilder().
                    Append(@"/select,").
                    Append("\"").
                    Append(fileAndPath).
                    Append("\"").
                    ToString();

                p.StartInfo = info;
                p.Start();
            }

        }


    }

    /// <summary>
    /// Returns the setting name when it is one of the five IP-type settings and val fails
    /// ValidateIPAddress, and null otherwise. Any other setting name returns null whatever its
    /// value; for example, Validate("DNS1", "10.0.0") returns "DNS1".
    /// </summary>
    public static string Validate(string setting, string val)
    {
        string invalidSetting = null;
        if (setting == "DeviceIP" || setting == "DefaultGateway"
            || setting == "SubnetMask" || setting == "DNS1" || setting == "DNS2")
        {
            if (!ValidateIPAddress(val))
            {
                invalidSetting = setting;
            }
        }

        return invalidSetting;
    }

    /// <summary>
    /// Accepts only text that splits into exactly four decimal octets in the range 0–255. Null and
    /// empty input give false, and any parse failure (letters, overflow) is caught as false. Empty
    /// segments are removed before counting, so "1..2.3.4" splits into four parts and passes just
    /// like 1.2.3.4.
    /// </summary>
    public static bool ValidateIPAddress(string val)
    {
        bool isValid = true;
        byte[] byteArray = new byte[4];
        try
        {
            if (val == null)
            {
                val = string.Empty;
            }
            if (val == string.Empty)
            {
                return false;
            }
            string[] parts = val.Split(new String[] { "." },
                StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 4)
            {
                return false;
            }
            for (int i = 0; i < byteArray.Length; i++)
            {
                // int.Parse allows surrounding whitespace and a sign, so " 10" and "+10" both
                // count as the octet 10; a negative value fails the range check.
                int octet = int.Parse(parts[i]);
                if (octet > 255 || octet < 0)
                {
                    return false;
                }
                byteArray[i] = (byte)octet;
            }
        }
        catch
        {
            return false;
        }
        try
        {
            System.Net.IPAddress ipAddress = new System.Net.IPAddress(byteArray);
        }
        catch
        {
            isValid = false;
        }


        return isValid;
    }

    /// <summary>
    /// Appends one entry to logs\exceptions.txt: a divider, the local timestamp, the exception's
    /// message, its inner exception text (empty when there is none) and its stack trace, then a
    /// closing divider. ex must not be null. Rotation at 32,000,000 bytes happens before the write,
    /// so the entry never lands in the archived file.
    /// </summary>
    public static void LogException(Exception ex)
    {
        string timeStampStr = DateTime.Now.ToString() + "\r\n\r\n";
        string divider = "==================================================" + "\r\n";
        string divider2 = "\r\n==================================================\r\n\r\n";

        string logsFolderPath = AppConfig.publicDocPath + @"logs\";

        string log = divider + timeStampStr +
            "\r\nMessage: " + ex.Message +
            "\r\nInner Exception: " + ex.InnerException +
            "\r\nStack Trace: " + ex.StackTrace + divider2;

        // create logs folder if doesn't exist yet
        if (!Directory.Exists(logsFolderPath))
        {
            Directory.CreateDirectory(logsFolderPath);
        }

        string fileName = "exceptions.txt";
        ArchiveFile(fileName, logsFolderPath, 32000000);

        // Create a writer and open the file:
        using (StreamWriter writer = File.AppendText(logsFolderPath + fileName))
        {
            writer.Write(log);
        }
    }

    /// <summary>
    /// Uses the same log file and size limit as the single-argument overload; a non-null title is
    /// written as its own paragraph ahead of the message.
    /// </summary>
    public static void LogException(Exception ex, string title)
    {
        string timeStampStr = DateTime.Now.ToString() + "\r\n\r\n";
        string divider = "==================================================" + "\r\n";
        string divider2 = "\r\n==================================================\r\n\r\n";

        string logsFolderPath = AppConfig.publicDocPath + @"logs\";

        string log = null;
        if (title == null)
        {
            log = "Message: " + ex.Message +
                "\r\nInner Exception: " + ex.InnerException +
                "\r\nStack Trace: " + ex.StackTrace;
        }
        else
        {
            log = title + "\r\n\r\n" + "Message: " + ex.Message +
                "\r\nInner Exception: " + ex.InnerException +
                "\r\nStack Trace: " + ex.StackTrace;
        }

        // create logs folder if doesn't exist yet
        if (!Directory.Exists(logsFolderPath))
        {
            Directory.CreateDirectory(logsFolderPath);
        }

        string fileName = "exceptions.txt";
        ArchiveFile(fileName, logsFolderPath, 32000000);

        // Create a writer and open the file:
        using (StreamWriter writer = File.AppendText(logsFolderPath + fileName))
        {
            writer.Write(divider + timeStampStr + log + divider2);
        }
    }

    /// <summary>
    /// Writes free-form content to logs\data.txt between the same dividers, rotating that file at
    /// 5,000,000 bytes.
    /// </summary>
    public static void LogData(string content)
    {
        string timeStampStr = DateTime.Now.ToString() + "\r\n\r\n";
        string divider = "==================================================" + "\r\n";
        string divider2 = "\r\n==================================================\r\n\r\n";

        string logsFolderPath = AppConfig.publicDocPath + @"logs\";

        // create logs folder if doesn't exist yet
        if (!Directory.Exists(logsFolderPath))
        {
            Directory.CreateDirectory(logsFolderPath);
        }

        // this is just so this file doesn't get too big in the future
        string fileName = "data.txt";
        ArchiveFile(fileName, logsFolderPath, 5000000);

        // Create a writer and open the file:
        using (StreamWriter writer = File.AppendText(logsFolderPath + fileName))
        {
            writer.Write(divider + timeStampStr + content + divider2);
        }
    }

    /// <summary>
    /// Renames path+file to a stamped archive name once its size reaches maxFileSizeBytes; smaller
    /// or missing files are left alone. The file name must contain a dot, or LastIndexOf returns -1
    /// and Remove throws.
    /// </summary>
    private static void ArchiveFile(string file, string path, int maxFileSizeBytes)
    {
        // create logs folder if doesn't exist yet
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        string fullFilePath = path + file;

        // For "exceptions.txt" this yields ".txt" and "exceptions". The split is at the last dot,
        // so "a.b.txt" keeps "a.b" as the base.
        string fileExtension = file.Remove(0, file.LastIndexOf('.'));
        string fileWithoutExtension = file.Substring(0, file.LastIndexOf('.'));

        string delimiter = "-";
        string datestamp = "";
        string fullFileName = "";

        // check to see if the file is larger than the max size allowed
        if ((File.Exists(fullFilePath)) &&
            (int)(new System.IO.FileInfo(fullFilePath).Length)
            >= maxFileSizeBytes)
        {
            // move the file to an archive file
            datestamp = DateTime.Now.ToString("yyyMMddHHmm");
            // The stamp is year, month, day, hour and minute, giving names like
            // exceptions-<stamp>.txt. File.Move throws if an archive with the same stamp already
            // exists, as happens when two rotations fall in the same minute.
            fullFileName = String.Concat(
                fileWithoutExtension, delimiter, datestamp, fileExtension);

            string archiveFullPath = path + fullFileName;

            File.Move(path + file, archiveFullPath);
            File.Delete(path + file);
        }
    }

}
