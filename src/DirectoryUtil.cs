/*
 * Static helpers that create, copy, delete and probe folders, adjust trailing separators and look
 * up user and temp folders. Most of them catch exceptions and report the outcome as a bool or an
 * empty string, so callers check return values instead of handling errors. CanWriteToDirectory
 * delegates to TryWriteTestFile, which proves write access by really creating and deleting a file.
 * RunDirectoryMenu steps a counter through calls to CopyDirectory and CanWriteToDirectory and
 * prints each result.
 */
using System;
using System.IO;

internal static class DirectoryUtil
{
    #region Directory
    //  フォルダの存在を確認する
    internal static bool EnsureDirectory(string @as)
    {
        if (Directory.Exists(@as))
        {
            return true;
        }

        try
        {
            Directory.CreateDirectory(@as);
            return true;
        }
        catch
        {
            return false;
        }
    }

    //  フォルダをコピーする
    internal static bool CopyDirectory(string @as, string by, bool @do)
    {
        DirectoryInfo id = new DirectoryInfo(@as);
        DirectoryInfo @if = new DirectoryInfo(by);

        if (!id.Exists)
        {
            return false;
        }

        if (!@if.Exists)
        {
            @if.Create();
        }

        FileInfo[] @in = id.GetFiles();
        for (int @is = 0; @is < @in.Length; @is++)
        {
            FileInfo on = @in[@is];
            if (@do)
            {
                on.CopyTo(Path.Combine(@if.FullName, on.Name), true);
            }
            else
            {
                if (!File.Exists(Path.Combine(@if.FullName, on.Name)))
                {
                    on.CopyTo(Path.Combine(@if.FullName, on.Name), false);
                }
            }
        }

        DirectoryInfo[] @or = id.GetDirectories();
        foreach (DirectoryInfo @add in @or)
        {
            CopyDirectory(@add.FullName, Path.Combine(@if.FullName, @add.Name), @do);
        }

        return true;
    }

    //  フォルダを削除する
    internal static bool DeleteDirectory(string @as, bool by)
    {
        // With by true the folder and all its contents are removed; with by false a non-empty
        // folder makes Directory.Delete throw, which is reported as false.
        try
        {
            Directory.Delete(@as, by);
            return true;
        }
        catch
        {
            return false;
        }
    }

    //  指定フォルダ名の末尾にデリミタを追加する
    internal static string AddTrailingSeparator(string @as)
    {
        // Only Path.DirectorySeparatorChar is tested, so on Windows "c:\a" becomes "c:\a\" while
        // "c:\a\" is returned unchanged.
        if (!@as.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            return @as + Path.DirectorySeparatorChar.ToString();
        }
        return @as;
    }

    //  指定フォルダ名の末尾のデリミタを削る
    internal static string RemoveTrailingSeparator(string @as)
    {
        // Removes a single character only, so "c:\a\\" becomes "c:\a\".
        if (@as.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            return @as.Remove(@as.Length - 1);
        }
        return @as;
    }

    //  指定のフォルダの書込権限を確認する
    internal static bool CanWriteToDirectory(string folder)
    {
        string error;
        return TryWriteTestFile(folder, out error);
    }

    //  指定のフォルダの書込権限を確認する
    //  エラーメッセージ返し版
    internal static bool TryWriteTestFile(string folder, out string error)
    {
        // Writes, closes and deletes a file in folder, and returns true only when all three
        // succeed; otherwise error holds the exception message. Setting writer to null after Close
        // keeps the finally block from closing it twice, while an exception before that point
        // still gets the stream closed there.
        error = "";
        StreamWriter writer = null;
        try
        {
            string testFile = Path.Combine(folder, "com_test_file_\x4e42\x64fc\x4fc6.tmp");
            writer = File.CreateText(testFile);
            writer.WriteLine("test");
            writer.Flush();
            writer.Close();
            writer = null;
            File.Delete(testFile);
            return true;
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return false;
        }
        finally
        {
            if (writer != null)
            {
                writer.Close();
            }
        }
    }

    //  ユーザフォルダを返すよ
    internal static string GetUserProfilePath()
    {
        return System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
    }

    //  ユーザフォルダを返すよ？ (Windowsパターン)
    internal static string GetUserProfileFromEnvironment()
    {
        // Unlike GetUserProfilePath, this reads the variable directly and returns null when it is
        // not set.
        return System.Environment.GetEnvironmentVariable("USERPROFILE");
    }

    //  テンポラリフォルダを返す
    internal static string GetTempPath()
    {
        return Path.GetTempPath();
    }

    //  指定フォルダの親フォルダを返す
    internal static string GetParentDirectoryPath(string @as)
    {
        // Returns "" for a root path, where GetParent yields null, and for any path that makes
        // GetParent throw.
        try
        {
            DirectoryInfo by = System.IO.Directory.GetParent(@as);
            if (by != null)
            {
                return by.FullName;
            }
        }
        catch
        {
        }
        return "";
    }

    //  フォルダとファイルのテストパターン
    internal static bool RunDirectoryMenu()
    {
        System.Console.WriteLine();
        int by = 0;
        bool @as;
        while (true)
        {
            switch(by)
            {
                case 0:
                    {
                        System.Console.WriteLine("[au]");
                        by = 1;
                        break;
                    }
                case 1:
                    {
                        @as = CopyDirectory(@"z:\temp\src", @"z:\temp\dst", true);
                        System.Console.WriteLine("フォルダをコピーする(alg src --> dst) 変身 " + @as.ToString());
                        by = 2;
                        break;
                    }
                case 2:
                    {
                        @as = CanWriteToDirectory(@"a:\b\c");
                        System.Console.WriteLine("指定のフォルダの書込権限を確認する (alk a:\\b\\c) 結果 " + @as.ToString());
                        by = 3;
                        break;
                    }
                case 3:
                    {
                        return true;
                    }

            }
        }
    }
    #endregion
}
