using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Xunit;

public class UtilityTests
{
    /// <summary>
    /// ToUnixSeconds applies no zone offset. 2019-05-13 is 18029 days after 1970-01-01, so 18029 ×
    /// 86400 + 37230 = 1557742830 in any local zone.
    /// </summary>
    private static readonly DateTime Sample = new DateTime(2019, 5, 13, 10, 20, 30);

    [Fact]
    public void FiltersBuildSqlFragments()
    {
        // A single value is written with =, and several are written with IN.
        Assert.Equal(" Code = 'A' ", StringHelpers.BuildStringList("Code", new List<string> { "A" }));
        Assert.Equal(" Code IN ('A','B') ", StringHelpers.BuildStringList("Code", new List<string> { "A", "B" }));
        // With the flag set, an empty list turns into IN (NULL). A null list without the flag
        // gives no fragment at all.
        Assert.Equal(" Code IN (NULL) ", StringHelpers.BuildStringList("Code", new List<string>(), true));
        Assert.Equal("", StringHelpers.BuildStringList("Code", null));
        Assert.Equal(" ID = 7 ", StringHelpers.BuildIntList("ID", new List<int> { 7 }));
        Assert.Equal(" ID IN (1,2,3) ", StringHelpers.BuildIntList("ID", new List<int> { 1, 2, 3 }));
        Assert.Equal(" ID IN (NULL) ", StringHelpers.BuildIntList("ID", new List<int>(), true));
        Assert.Equal(" Flag = '' ", StringHelpers.BuildCharFilter("Flag", ""));
        Assert.Equal(" Flag = NULL ", StringHelpers.BuildCharFilter("Flag", "", true));
        Assert.Equal(" Flag = 'A' ", StringHelpers.BuildCharFilter("Flag", "A"));
        // Each character of the string is a separate value.
        Assert.Equal(" Flag IN ('A','B','C') ", StringHelpers.BuildCharFilter("Flag", "ABC"));
    }

    [Fact]
    public void TextFiltersCleanValues()
    {
        Assert.True(StringHelpers.StartsWithXmlDeclaration("  <?XML version=\"1.0\"?><a/>"));
        Assert.False(StringHelpers.StartsWithXmlDeclaration("<a/>"));
        // Bare LF, bare CR and the encoded &#13;&#10; and &#10; all become CRLF, and an existing
        // CRLF stays as it is.
        Assert.Equal("a\r\nb\r\nc\r\nd\r\ne\r\nf", StringHelpers.NormalizeLineBreaks("a\nb\rc&#13;&#10;d&#10;e\r\nf"));
        Assert.Equal("123456", StringHelpers.RemoveWhitespace(" 12 34\t56\r\n"));
        // Everything from "where" onward is kept. Input with no select clause comes back
        // unchanged.
        Assert.Equal("SELECT COUNT(*) FROM T where a = 1", StringHelpers.ReplaceSelectClause("SELECT * FROM T where a = 1", "SELECT COUNT(*) FROM T"));
        Assert.Equal("a = 1", StringHelpers.ReplaceSelectClause("a = 1", "X"));
        // Tags, style blocks and comments are removed even when they span lines.
        Assert.Equal("Hi there", RegexHolder.HtmlMarkupPattern.Replace("<html><style>p{\n}</style><p>Hi <b>there</b></p><!--x\ny--></html>", ""));
    }

    [Fact]
    public void UnixTimeParsersReadTheirFormats()
    {
        long seconds = UnixTime.ToUnixSeconds(Sample);
        long day = UnixTime.ToUnixSeconds(Sample.Date);
        Assert.Equal(1557742830L, seconds);
        Assert.Equal(Sample, UnixTime.FromUnixSeconds(seconds));
        Assert.Equal(seconds, UnixTime.ParseCompactDate("20190513102030"));
        // The "D" pattern depends on the current culture, and the result is midnight of that date.
        Assert.Equal(day, UnixTime.ParseLongDate(Sample.ToString("D")));
        Assert.Equal(day, UnixTime.ParseDigitsDate("130519"));
        // Six digits are read as ddMMyy, with or without slashes. Other lengths give -1.
        Assert.Equal(day, UnixTime.ParseDigitsDate("13/05/19"));
        Assert.Equal(-1L, UnixTime.ParseDigitsDate("1305"));
        // A date shorter than the format still parses, and blank input gives -1.
        Assert.Equal(day, UnixTime.ParseUnixSeconds("2019-05-13", "yyyy-MM-dd HH:mm:ss"));
        Assert.Equal(-1L, UnixTime.ParseUnixSeconds(" ", "yyyy"));
        Assert.Equal(-1L, UnixTime.ParseCompactDate("2019-05-13"));
        Assert.Equal(Sample, UnixTime.ParseDateExact(UnixTime.FormatDateTimeStamp(Sample)));
        Assert.Equal(Sample, UnixTime.ParseDateExact("2019-05-13T10:20:30"));
        Assert.Null(UnixTime.ParseDateExact("13.05.2019"));
    }

    [Fact]
    public void UnixTimeFormatsWriteDateAndTime()
    {
        string seconds = UnixTime.ToUnixSeconds(Sample).ToString();
        // "0" formats to an empty string rather than the epoch.
        Assert.Equal("", UnixTime.FormatDateTimeShortText("0"));
        Assert.Equal(Sample.ToShortDateString() + " " + Sample.ToShortTimeString(), UnixTime.FormatDateTimeShortText(seconds));
        Assert.Equal(Sample.ToShortDateString() + " " + Sample.ToLongTimeString(), UnixTime.FormatDateTimeLongText(seconds));
        Assert.Equal("2019-05-13 10:20:30", UnixTime.FormatDateTimeStamp(Sample));
        // 3723 seconds is 1 × 3600 + 2 × 60 + 3.
        Assert.Equal("01:02:03", UnixTime.FormatDurationHms(3723, 0));
        Assert.Matches("^[0-9]{14}$", UnixTime.NowAsDateString());
    }

    [Fact]
    public void SettingsFileRoundTrip()
    {
        // The settings are static, so the path and object are restored in finally. The temporary
        // path keeps the real file from being overwritten.
        string oldPath = ConfigStore.FilePath;
        ConfigStore.Settings oldSettings = ConfigStore.settings;
        string path = Path.GetTempFileName();
        try
        {
            ConfigStore.FilePath = path;
            ConfigStore.settings = new ConfigStore.Settings();
            ConfigStore.settings.Mail.Protocol = "I";
            ConfigStore.settings.Mail.Host = "127.0.0.1";
            ConfigStore.settings.Mail.Port = 10143;
            ConfigStore.settings.Folder.Limit = 42;
            ConfigStore.settings.Database.ConnectionString = "Data Source=127.0.0.1,14330;Initial Catalog=HelpDesk";
            ConfigStore.settings.Timers.InboundMailInterval = 7;
            ConfigStore.settings.General.Debug = true;
            ConfigStore.GetInstance().Save();
            // A fresh object before Load makes every asserted value come from the file.
            ConfigStore.settings = new ConfigStore.Settings();
            ConfigStore.GetInstance().Load();
            ConfigStore.Settings s = ConfigStore.settings;
            Assert.Equal("I", s.Mail.Protocol);
            Assert.Equal("127.0.0.1", s.Mail.Host);
            Assert.Equal((ushort?)10143, s.Mail.Port);
            Assert.Equal(42, s.Folder.Limit);
            Assert.Null(s.Folder.CleanupValue);
            Assert.Equal("Data Source=127.0.0.1,14330;Initial Catalog=HelpDesk", s.Database.ConnectionString);
            Assert.Equal(7, s.Timers.InboundMailInterval);
            Assert.True(s.General.Debug);
        }
        finally
        {
            ConfigStore.FilePath = oldPath;
            ConfigStore.settings = oldSettings;
            File.Delete(path);
        }
    }

    [Fact]
    public void PacketFieldTakesLongAndWideText()
    {
        // Text longer than the field is cut to its length: "abcd" in 3 bytes keeps "abc".
        Assert.Equal(new byte[] { 97, 98, 99 }, PacketCodec.StringToBytes("abcd", 3));
        // A character that has no single-byte form becomes '?', and the unused bytes of the field
        // don't appear in the text read back.
        Assert.Equal("x?", PacketCodec.BytesToString(PacketCodec.StringToBytes("x\u65e5", 4)));
    }

    [Fact]
    public void TextFilesKeepTheirTextAndLineEndings()
    {
        string path = Path.GetTempFileName();
        try
        {
            Assert.True(FileUtil.WriteFileLines(path, new List<string> { "\u65e5\u672c", "\u00fc" }));
            // Every line ends with Environment.NewLine, the last one included, and non-ASCII text
            // survives.
            Assert.Equal("\u65e5\u672c" + Environment.NewLine + "\u00fc" + Environment.NewLine, FileUtil.ReadFileText(path));
            File.WriteAllText(path, "a\nb\n");
            Assert.Equal("LF", FileUtil.DescribeFileLineEndings(path));
            File.WriteAllText(path, "a\r\nb\r\n");
            Assert.Equal("CRLF", FileUtil.DescribeFileLineEndings(path));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void FileTypeDescriptionIsTheRegisteredTypeName()
    {
        // A random suffix keeps the keys unique per run. The extension's default value names the
        // type, and the type's default value holds the description.
        string n = Guid.NewGuid().ToString("N").Substring(0, 8), extension = ".hd" + n, type = "HdTest" + n;
        using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(extension))
            key.SetValue("", type);
        using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(type))
            key.SetValue("", "Help desk test file");
        try
        {
            Assert.Equal("Help desk test file", FileUtil.GetFileTypeDescription("a" + extension));
        }
        finally
        {
            Registry.ClassesRoot.DeleteSubKeyTree(extension);
            Registry.ClassesRoot.DeleteSubKeyTree(type);
        }
    }
}
