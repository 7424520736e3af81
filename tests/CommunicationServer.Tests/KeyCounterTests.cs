using System;
using Xunit;

public class KeyCounterTests
{
    [Fact]
    public void KeysAreHandedOutInOrderUntilTheCounterIsLocked()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        // A new table name makes the counter start at 1.
        string table = "TTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
        string lastKey = "SELECT LastKey FROM TKeyCounter WHERE TableName = '" + table + "'";
        DatabaseContext context = DatabaseContext.GetInstance(true);

        Assert.Equal(1, context.IncrementCounter(table, ""));
        Assert.Equal(2, context.IncrementCounter(table, ""));
        Assert.Equal(2, DbHelper.ExecuteScalarInt(lastKey));

        // A key taken for a host locks the counter: no key is handed out then, and the counter stays.
        Assert.Equal(3, context.IncrementCounterAndLock(table));
        // A locked counter gives -1 and does not move, so LastKey stays 3.
        Assert.Equal(-1, context.IncrementCounter(table, ""));
        Assert.Contains("locked", DatabaseContext.LastError);
        Assert.Equal(3, DbHelper.ExecuteScalarInt(lastKey));
        Assert.Equal(3, context.GetLastKey(table));
    }

    [Fact]
    public void ATableNameWithAQuoteGetsItsOwnCounter()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        // The quote must reach the database as part of the name; counting 1, 2 and reading 7 back
        // shows the same row is found each time.
        string table = "TTest'" + Guid.NewGuid().ToString("N").Substring(0, 8);
        DatabaseContext context = DatabaseContext.GetInstance(true);

        Assert.Equal(1, context.IncrementCounter(table, ""));
        Assert.Equal(2, context.IncrementCounter(table, ""));
        Assert.True(context.SetLastKey(table, 7));
        Assert.Equal(7, context.GetLastKey(table));
    }
}
