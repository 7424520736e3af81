using System;
using Xunit;

public class DbHelperTests
{
    [Fact]
    public void StatementsReturnWhatTheServerComputedAndErrorsReachLastError()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        int n = new Random().Next(100000, 900000000);
        string code = "K" + n;

        Assert.Equal(1, DbHelper.ExecuteNonQuery2("INSERT INTO TKeyCounter (ID, OpyId, TableName, LastKey) VALUES (" + n + ", 1, '" + code + "', 40)"));
        Assert.Equal(1, DbHelper.ExecuteNonQuery2("UPDATE TKeyCounter SET LastKey = LastKey + 2 WHERE TableName = '" + code + "'"));
        Assert.Equal(84, DbHelper.ExecuteScalarInt("SELECT LastKey * 2 FROM TKeyCounter WHERE TableName = '" + code + "'"));
        Assert.Equal(-1, DbHelper.ExecuteScalarInt("SELECT LastKey FROM TKeyCounter WHERE TableName = 'none" + code + "'"));

        Assert.Equal(-1, DbHelper.ExecuteScalarInt("SELECT NoSuchColumn FROM TKeyCounter"));
        Assert.Contains("NoSuchColumn", DbHelper.LastError);
        Assert.Equal(1, DbHelper.ExecuteNonQuery2("DELETE FROM TKeyCounter WHERE TableName = '" + code + "'"));
    }
}
