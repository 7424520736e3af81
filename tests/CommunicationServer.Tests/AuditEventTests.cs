using System;
using Xunit;

public class AuditEventTests
{
    [Fact]
    public void FailedStatementIsRecordedAsDatabaseErrorEvent()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        string table = "NoTable" + Guid.NewGuid().ToString("N").Substring(0, 8);
        string sql = "SELECT 'it''s' FROM " + table;

        // A failing query gives the default value instead of throwing, and it leaves an audit
        // event behind.
        Assert.Null(DbHelper.ExecuteReaderValue(sql, 0, null, null));

        int id = DbHelper.ExecuteScalarInt("SELECT MAX(ID) FROM TApplicationEvent WHERE Context LIKE '%" + table + "%'");
        AuditEventRepository.AuditEventRecord e = AuditEventRepository.APEVEventIDGetRecord(id);
        Assert.Equal((id, "E", "Database", 3, "D"), (e.Id, e.EventName, e.Category, e.Priority, e.Source));
        Assert.StartsWith("SQL: " + sql + "\n", e.Context);
        // Context is "SQL: " plus the statement plus a newline, which is sql.Length + 6
        // characters. After that comes the error text naming the missing table.
        Assert.Contains(table, e.Context.Substring(sql.Length + 6));
    }

    [Fact]
    public void EscapedEventKeepsLoggingAndTraceSwitches()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        // Both switches are static and shared with other tests, so they are put back in the
        // finally block.
        bool logging = DbHelper.IsLoggingEnabled, trace = DbHelper.IsTraceEnabled;
        try
        {
            DbHelper.IsLoggingEnabled = true;
            DbHelper.IsTraceEnabled = true;
            Assert.True(AuditEventRepository.AddEscapedEvent("it's", "more"));
            Assert.Equal((true, true), (DbHelper.IsLoggingEnabled, DbHelper.IsTraceEnabled));
        }
        finally
        {
            DbHelper.IsLoggingEnabled = logging;
            DbHelper.IsTraceEnabled = trace;
        }
    }
}
