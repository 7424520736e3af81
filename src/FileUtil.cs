/*
 * Static helpers that build derived file paths, read and write UTF-8 text, delete, compare and
 * inspect files, and query the registry and Shell32 for type names and icons. Most methods catch
 * exceptions and signal failure with -1, "", an empty list, DateTime.MinValue or false, and
 * WriteFileLines also shows a message box. WriteSingleLine goes through WriteFileLines,
 * DescribeFileLineEndings reads through ReadFileText, and GetFileDetails combines GetFileSize with
 * version data and a CRC from StringEncryptor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Principal;
using Project.Properties;

internal sealed class FileUtil
{
    #region Function
    //  指定したファイル名に文字列を付けて返す - 単純なファイルコピーを作る時なんかに
    internal static string BuildUniquePath(string @as, string by, string @do)
    {
        string @in = Path.GetDirectoryName(@as);
        string id = Path.GetFileNameWithoutExtension(@as);

        if (by.Trim() != "")
        {
            id = by.Trim() + "_" + id;
        }

        if (@do.Trim() != "")
        {
            id = id + "_" + @do.Trim();
        }

        id = id + "_" + System.Guid.NewGuid().ToString() + Path.GetExtension(@as);

        return Path.Combine(@in, id);
    }

    //  指定したファイル名に日付情報を付けて返す - 単純なファイルコピーを作る時なんかに
    internal static string BuildTimestampedPath(string @as, bool by, bool @do)
    {
        string @in = Path.GetDirectoryName(@as);
        string id = Path.GetFileNameWithoutExtension(@as);

        if (by)
        {
            id = id + "_01." + DateTime.Now.ToString("yyyyMMdd");
            if (@do)
            {
                id += DateTime.Now.ToString("HHmmss");
            }
        }
        else
        {
            if (@do)
            {
                id = id + "_01." + DateTime.Now.ToString("HHmmss");
            }
        }

        id += Path.GetExtension(@as);
        return Path.Combine(@in, id);
    }

    //  指定したファイル名を連番つきで返す - ファイルのバックアップを作る時なんかに
    internal static string BuildNumberedPath(string @as, int by)
    {
        // Inserts the number before the extension, so "c:\d\a.txt" with 3 gives "c:\d\a.3.txt".
        string id = Path.GetDirectoryName(@as);
        string @do = Path.GetFileNameWithoutExtension(@as) + "." + by.ToString();
        @do += Path.GetExtension(@as);
        return Path.Combine(id, @do);
    }

    //  指定したファイル名に文字列を付けて返す
    internal static string BuildUniquePathInDirectory(string @as, string by, string @do, string id)
    {
        // Joins folder @as with file name by, then applies @do as prefix and id as suffix through
        // BuildUniquePath.
        return BuildUniquePath(Path.Combine(@as, by), @do, id);
    }

    //  指定したファイルのサイズを返す
    internal static long GetFileSize(string @as)
    {
        // FileInfo.Length throws for a missing file, so -1 marks both a missing file and any other
        // failure.
        try
        {
            FileInfo id = new FileInfo(@as);
            return id.Length;
        }
        catch
        {
            return -1;
        }
    }

    //  指定フォルダの内容を返す
    internal static List<FileEntry> ListFilesDetailed(string @as, string by = "")
    {
        // Lists only files directly in @as, and a missing folder throws out of this method. by is
        // a comma-separated list of extensions with dots, such as ".txt,.csv"; a comma is appended
        // so each extension is matched together with its trailing comma, which keeps ".cs" from
        // matching inside ".csv,".
        string[] id = Directory.GetFiles(@as);
        by += ",";

        List<FileEntry> @do = new List<FileEntry>();

        for (int @if = 0; @if < id.Length; @if++)
        {
            FileInfo @in = new FileInfo(id[@if]);
            // With a filter, a file is kept only when its extension plus a comma appears in the
            // list, compared case-sensitively, and files without an extension are skipped; an
            // empty filter keeps every file.
            if (!string.IsNullOrEmpty(by.Trim(','))) //　条件付きならば
            {
                if (@in.Extension != "")
                {
                    if (by.Contains(@in.Extension + ","))
                    {

                    }
                    else continue;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(@in.Extension))
                    {

                    }
                    else continue;
                }
            }

            FileEntry @is = default(FileEntry);
            @is.Name = @in.Name;
            @is.Length = @in.Length;
            @is.CreationTime = @in.CreationTime;
            @do.Add(@is);
        }

        return @do;
    }

    //  テキストファイルを読込む
    internal static string ReadFileText(string path)
    {
        // Any read failure returns "", which callers cannot tell apart from an empty file.
        try
        {
            Encoding encoding = Encoding.GetEncoding("utf-8");
            return System.IO.File.ReadAllText(path, encoding);
        }
        catch
        {
            return "";
        }
    }

    //  テキストファイルを読込む
    internal static List<string> ReadFileLines(string @as)
    {
        try
        {
            Encoding encoding = Encoding.GetEncoding("utf-8"); //　ファイルの文字コードをUTF-8に設定
            return File.ReadAllLines(@as, encoding).ToList(); //　指定したファイルのテキストを読み込む
        }
        catch
        {
            return new List<string>();
        }
    }

    //  テキストファイルを保存する
    internal static bool WriteSingleLine(string @as, string by)
    {
        List<string> @do = new List<string>();
        @do.Add(by);
        return WriteFileLines(@as, @do);
    }

    //  テキストファイルを保存する
    internal static bool WriteFileLines(string path, List<string> lines)
    {
        // Text is written as UTF-8 without a byte order mark; on failure the FileCannotBeWritten
        // resource text, with %s replaced by the path and followed by the exception message, is
        // shown before false is returned.
        try
        {
            File.WriteAllLines(path, lines, new UTF8Encoding(false)); // UTF-8

            return true;
        }
        catch (Exception ex)
        {
            MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.FileCannotBeWritten.Replace("%s", path) + Environment.NewLine + Environment.NewLine + ex.Message);
            return false;
        }
    }

    //  指定したファイルを削除する
    internal static bool DeleteFile(string path)
    {
        try
        {
            // File.Delete does not throw for an absent file, so a missing file still returns true.
            File.Delete(path);
            return true;
        }
        catch
        {
            return false;
        }
    }

    //  指定したフォルダ内にあるすべてのファイルを削除する
    internal static bool ClearDirectoryFiles(string @as)
    {
        DirectoryInfo by = new DirectoryInfo(@as);

        if (!by.Exists)
        {
            return false;
        }

        try
        {
            // Only top-level files are deleted and subfolders stay; the first failure stops the
            // loop, leaving earlier deletions in place, and returns false.
            FileInfo[] @do = by.GetFiles();
            for (int id = 0; id < @do.Length; id++)
            {
                File.Delete(@do[id].FullName);
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    //  ファイルの比較を行う
    internal static bool AreFilesIdentical(string @as, string @by)
    {
        bool @do;
        Stream @in = null;
        Stream @is = null;

        try
        {
            // Files of different length are reported as different without hashing, and equal
            // lengths fall back to comparing the ComputeFileMd5 strings. Any exception yields
            // false, and the finally block closes both streams on every path, including the early
            // return.
            @in = File.OpenRead(@as);
            @is = File.OpenRead(@by);

            if (@in.Length != @is.Length)
            {
                return false;
            }

            string on = StringEncryptor.ComputeFileMd5(@as);
            string @or = StringEncryptor.ComputeFileMd5(@by);

            @do = (on == @or);
        }
        catch
        {
            @do = false;
        }
        finally
        {
            if (@in != null)
            {
                @in.Close();
            }
            if (@is != null)
            {
                @is.Close();
            }
        }

        return @do;
    }

    //  保存ダイアログオブジェクトを作る
    internal static SaveFileDialog CreateSaveDialog()
    {
        return new SaveFileDialog()
        {
            CheckPathExists = true,
            OverwritePrompt = true
        }; //　ファイル存在確認せず
    }

    //  CRLFを自動判別するぜ
    internal static string DescribeLineEndings(List<string> lines)
    {
        // Counts every '\n' and '\r' across the lines and reports "LF" only when line feeds
        // outnumber carriage returns: "a\nb\n" gives 2 to 0 and "LF", while "a\r\nb\r\n" ties at 2
        // and gives "CRLF", as does empty input.
        int lineFeeds = 0; //　LF
        int carriageReturns = 0; //　CRLF

        foreach (string line in lines)
        {
            lineFeeds += TextUtil.CountChar(line, '\n');
            carriageReturns += TextUtil.CountChar(line, '\r');
        }
        if (lineFeeds > carriageReturns)
        {
            return "LF";
        }
        return "CRLF";
    }

    //  CRLFを自動判別するぜ - 指定ファイル版
    internal static string DescribeFileLineEndings(string path)
    {
        // The whole text is passed as one element so its line breaks are still there to count; an
        // unreadable file reads as "" and so reports "CRLF".
        return FileUtil.DescribeLineEndings(new List<string> { FileUtil.ReadFileText(path) });
    }

    //  拡張子取得関数
    internal static string GetPathPrefix(string @as)
    {
        // Returns a label rather than an extension: a value ending in ")" gives "", otherwise the
        // text after the first "(" is used, or else the whole value; "abc(def" gives the label
        // followed by "def".
        if (@as.EndsWith(")"))
        {
            return ""; //　指定はなし
        }

        int by = @as.IndexOf('(');
        if (by != -1)
        {
            return "ファイル名 : " + @as.Substring(by + 1);
        }

        return "ファイル名 : " + @as;
    }

    //  バージョン情報を返す
    internal static string GetFileVersionString(string @as)
    {
        try
        {
            FileVersionInfo @do = FileVersionInfo.GetVersionInfo(@as);

            return @do.FileMajorPart.ToString() + "."
                + @do.FileMinorPart.ToString() + "."
                + @do.FileBuildPart.ToString() + "."
                + @do.FilePrivatePart.ToString();
        }
        catch
        {
        }

        return "";
    }

    //  拡張子からファイルタイプを返す
    internal static string GetFileTypeDescription(string path)
    {
        if ((path != "") && (System.IO.Path.GetExtension(path) != ""))
        {
            // The default value of the extension key under HKEY_CLASSES_ROOT names a type key,
            // whose default value is the description returned. A missing key, a missing default
            // value or any exception gives "", and the extension key is closed in finally on every
            // path.
            RegistryKey extensionKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(System.IO.Path.GetExtension(path));
            if (extensionKey == null)
            {
                return ""; //　登録項目がありません
            }

            try
            {
                string typeName = extensionKey.GetValue("").ToString();
                if (typeName != "")
                {
                    RegistryKey typeKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(typeName);
                    if (typeKey != null)
                    {
                        using (typeKey)
                        {
                            return typeKey.GetValue("").ToString();
                        }
                    }
                }
            }
            catch
            {

            }
            finally
            {
                extensionKey.Close();
            }
        }
        return "";
    }

    //  指定したディレクトリ内のファイルから作成日が一番新しいものを取得する
    internal static DateTime GetLatestCreationTime(List<string> @as)
    {
        string by;
        // Same search as FindLatestCreatedFile, with the found path discarded.
        return FindLatestCreatedFile(@as, out by);
    }

    //  指定したディレクトリ内のファイルから作成日が一番新しいものを取得する
    internal static DateTime FindLatestCreatedFile(List<string> @as, out string by)
    {
        by = "";
        // Starting from DateTime.MinValue lets the first readable file win; only a strictly newer
        // time replaces it, so ties keep the earlier entry. Paths that throw are skipped, and an
        // empty list returns DateTime.MinValue with by left as "".
        DateTime @do = DateTime.MinValue;

        foreach (string id in @as)
        {
            try
            {
                DateTime @if = File.GetCreationTime(id);

                if (@if > @do)
                {
                    @do = @if;
                    by = id;
                }
            }
            catch
            {
            }
        }
        return @do;
    }

    #region WindowsAPI

    [DllImport("Shell32.dll", EntryPoint = "ExtractIconExW", ExactSpelling = true, CharSet = CharSet.Unicode)]
    internal static extern int ExtractIconEx(string @as, int by, out IntPtr @do, out IntPtr id, int @in);

    [DllImport("User32.dll")]
    internal static extern bool DestroyIcon(IntPtr @as);

    internal static Icon GetFileIcon(string @as)
    {
        IntPtr by, id;
        // Asks for one large and one small icon at index 0, and a positive count means success.
        // The large handle is freed unused, and the small icon is cloned before its handle is
        // destroyed, because an Icon from FromHandle does not own the handle; null is returned
        // when nothing was extracted.
        if (ExtractIconEx(@as, 0, out by, out id, 1) > 0)
        {
            DestroyIcon(by);
            Icon @do = (Icon)Icon.FromHandle(id).Clone();
            DestroyIcon(id);
            return @do;
        }
        return null;
    }

    #endregion
    #endregion

    internal static bool RunFileMenu()
    {
        Console.WriteLine();
        // The counter moves from 0 to 12 one step at a time, with one action per case; the results
        // of the listing, comparison and read are discarded. Steps 6 to 10 build a three-line list
        // and write it to the same ram.txt that step 11 reads back.
        int by = 0;
        List<string> @as = null;
        while (true)
        {
            switch(by)
            {
                case 0:
                    {
                        Console.WriteLine("一度バックアップを作る test3.lib ファイルをバックアップ (alx -> alz) $memo alz は一行ずつ処理するぜ");
                        by = 1;
                        break;
                    }
                case 1:
                    {
                        ListFilesDetailed(@"e:\", "");
                        by = 2;
                        break;
                    }
                case 2:
                    {
                        Console.WriteLine("一時ディレクトリ : " + System.IO.Path.GetTempPath());
                        by = 3;
                        break;
                    }
                case 3:
                    {
                        Console.WriteLine("テンポラリパス : " + System.Environment.GetEnvironmentVariable("TEMP"));
                        by = 4;
                        break;
                    }
                case 4:
                    {
                        Console.WriteLine("システムフォルダ (Environment.SystemDirectory) : " + System.Environment.SystemDirectory);
                        by = 5;
                        break;
                    }
                case 5:
                    {
                        bool @do = AreFilesIdentical(@"z:\temp\ram.txt", @"z:\temp\ram.txt");
                        Console.WriteLine(" ファイルの比較を行う (amd) " + @do.ToString());
                        by = 6;
                        break;
                    }
                case 6:
                    {
                        @as = new List<string>();
                        by = 7;
                        break;
                    }
                case 7:
                    {
                        @as.Add(@"z:\temp\ram.txt");
                        by = 8;
                        break;
                    }
                case 8:
                    {
                        @as.Add(@"z:\temp\aaapath.txt");
                        by = 9;
                        break;
                    }
                case 9:
                    {
                        @as.Add(@"z:\temp\ram.txt");
                        by = 10;
                        break;
                    }
                case 10:
                    {
                        WriteFileLines(@"z:\temp\ram.txt", @as);
                        by = 11;
                        break;
                    }
                case 11:
                    {
                        ReadFileText(@"z:\temp\ram.txt");
                        by = 12;
                        break;
                    }
                case 12:
                    return true;
            }
        }
    }

    //  ファイルの詳細情報を返す
    internal static FileDetails GetFileDetails(string @as)
    {
        // Nothing here is wrapped in try, so a missing file throws from GetVersionInfo before any
        // field is set; size, CRC and version strings come from three separate reads of the file.
        FileDetails by = default(FileDetails);
        FileVersionInfo @do = FileVersionInfo.GetVersionInfo(@as);

        by.FileName = Path.GetFileName(@as);
        by.FileSize = GetFileSize(@as);
        by.Fingerprint = StringEncryptor.Crc32.ComputeFileCrc(@as, -1, -1);
        by.CompanyName = @do.CompanyName;
        by.ProductName = @do.ProductName;
        by.ProductVersion = @do.ProductVersion;
        by.InternalName = @do.InternalName;
        by.OriginalFilename = @do.OriginalFilename;
        by.FileDescription = @do.FileDescription;
        by.FileVersion = @do.FileVersion;
        by.LegalCopyright = @do.LegalCopyright;
        by.Language = @do.Language;
        by.Comments = @do.Comments;

        return by;
    }

    /// <summary>
    /// Filled by GetFileDetails; Fingerprint holds the value from
    /// StringEncryptor.Crc32.ComputeFileCrc, and FileSize is -1 when GetFileSize failed.
    /// </summary>
    internal struct FileDetails
    {
        internal string FileName;
        internal long Fingerprint;
        internal long FileSize;
        internal string CompanyName;
        internal string ProductName;
        internal string ProductVersion;
        internal string InternalName;
        internal string OriginalFilename;
        internal string FileDescription;
        internal string FileVersion;
        internal string LegalCopyright;
        internal string Language;
        internal string Comments;
    }

    /// <summary>
    /// One row from ListFilesDetailed: the file name without its folder, the size in bytes and the
    /// creation time.
    /// </summary>
    internal struct FileEntry
    {
        internal string Name;
        internal long Length;
        internal DateTime CreationTime;
    }
}
