public static class TestDatabase
{
    /// <summary>
    /// HD_SQL_PORT overrides the port; the default 14330 is the one SettingsFormTests uses.
    /// </summary>
    public static string ConnectionString => "Data Source=127.0.0.1," + (System.Environment.GetEnvironmentVariable("HD_SQL_PORT") ?? "14330") + ";Initial Catalog=HelpDesk;User ID=hd;Password=secret";
}
