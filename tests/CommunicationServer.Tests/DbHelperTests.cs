using System;
using System.Data.Common;
using System.Data.SqlClient;
using Xunit;

public class DbHelperTests
{
    [Fact]
    public void StatementsReturnWhatTheServerComputedAndErrorsReachLastError()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        // A random id keeps repeated runs from meeting an earlier row, and the code derived from
        // it is the unique TableName every statement below selects by.
        int n = new Random().Next(100000, 900000000);
        string code = "K" + n;

        Assert.Equal(1, DbHelper.ExecuteNonQuery("INSERT INTO TKeyCounter (ID, OpyId, TableName, LastKey) VALUES (" + n + ", 1, '" + code + "', 40)"));
        Assert.Equal(1, DbHelper.ExecuteNonQuery("UPDATE TKeyCounter SET LastKey = LastKey + 2 WHERE TableName = '" + code + "'"));
        // LastKey starts at 40 and the update adds 2, so the server computes 42 * 2 = 84.
        Assert.Equal(84, DbHelper.ExecuteScalarInt("SELECT LastKey * 2 FROM TKeyCounter WHERE TableName = '" + code + "'"));
        // A query that finds no row gives -1, not an exception.
        Assert.Equal(-1, DbHelper.ExecuteScalarInt("SELECT LastKey FROM TKeyCounter WHERE TableName = 'none" + code + "'"));

        // A failing statement also gives -1, so LastError is the only way to tell it from an empty
        // result.
        Assert.Equal(-1, DbHelper.ExecuteScalarInt("SELECT NoSuchColumn FROM TKeyCounter"));
        Assert.Contains("NoSuchColumn", DbHelper.LastError);
        Assert.Equal(1, DbHelper.ExecuteNonQuery("DELETE FROM TKeyCounter WHERE TableName = '" + code + "'"));
    }

#pragma warning disable CS0649
    struct Amounts
    {
        internal decimal Price;
    }
#pragma warning restore CS0649

    [Fact]
    public void DecimalFieldsGetTheirStartValues()
    {
        // Decimal fields start at -1 by default and at 1 when true is passed.
        Assert.Equal(-1m, DbHelper.FillStructFields<Amounts>().Price);
        Assert.Equal(1m, DbHelper.FillStructFields<Amounts>(true).Price);
    }

    [Fact]
    public void ReadersLeaveTheCallersConnectionFreeAndNullsGiveTheDefault()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        DbConnection conn = ConnectionFactory.OpenDefaultConnection();
        try
        {
            // Two readers in a row on one connection: the second only runs if the first left the
            // connection free again.
            Assert.Equal(5L, Convert.ToInt64(DbHelper.ExecuteReaderValue("SELECT 5 AS Five", 0, conn, null)));
            Assert.Equal(6L, Convert.ToInt64(DbHelper.ExecuteReaderValue("SELECT 6 AS Six", 0, conn, null)));

            using (DbDataReader reader = DbHelper.ExecuteReader("SELECT NULL AS Locked", conn))
            {
                Assert.True(reader.Read());
                // A NULL column gives the default of the requested type, here null.
                Assert.Null(DbHelper.GetReaderValue<string>(reader, "Locked"));
            }
        }
        finally
        {
            ConnectionFactory.CloseConnection(conn);
        }
    }

    [Fact]
    public void AFailedQueryReportsItsErrorInsteadOfNoRows()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        // These throw instead of returning an empty list or table, which would look like "no
        // rows".
        Assert.Throws<SqlException>(() => DbHelper.GetKeyList("SELECT NoSuchColumn FROM TKeyCounter", "ID"));
        Assert.Throws<SqlException>(() => DbHelper.ExecuteDataTable("SELECT NoSuchColumn FROM TKeyCounter"));
        Assert.Contains("NoSuchColumn", DbHelper.LastError);
    }
}
