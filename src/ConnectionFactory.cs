/*
 * Builds SQL Server connections from a process-wide connection string that callers set and read
 * back. The default path creates a connection and tries to open it. TestConnection reports whether
 * opening succeeds and closes the connection afterwards.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

internal static class ConnectionFactory
{
	private static string connectionString = "";

	internal static string GetConnectionString()
	{
		return connectionString;
	}

	internal static void SetConnectionString(string cs)
	{
		connectionString = cs;
	}

	internal static DbConnection CreateConnection(string cs)
	{
		return new SqlConnection(cs);
	}

	internal static DbConnection CreateDefaultConnection()
	{
		return CreateConnection(GetConnectionString());
	}

	/// <summary>
	/// Open failures are swallowed, so the caller may receive a connection that is still closed and
	/// should check its State.
	/// </summary>
	internal static DbConnection OpenDefaultConnection()
	{
		DbConnection dbConnection = CreateDefaultConnection();
		if (dbConnection != null)
		{
			try
			{
				dbConnection.Open();
			}
			catch (Exception)
			{
			}
		}
		return dbConnection;
	}

	internal static bool TestConnection(out string errorMessage)
	{
		errorMessage = string.Empty;
		DbConnection dbConnection = CreateDefaultConnection();
		_ = dbConnection.ConnectionTimeout;
		try
		{
			try
			{
				if (dbConnection != null)
				{
					dbConnection.Open();
				}
				return true;
			}
			catch
			{
			}
			// A failed first attempt is retried once, and only a second failure reaches the outer
			// catch.
			dbConnection.Open();
			return true;
		}
		catch (Exception ex)
		{
			// The message holds the connection string, two line breaks, then the exception text.
			errorMessage = dbConnection.ConnectionString + Environment.NewLine + Environment.NewLine + ex.Message;
		}
		finally
		{
			CloseConnection(dbConnection);
		}
		return false;
	}

	internal static void CloseConnection(DbConnection connection)
	{
		if (connection != null)
		{
			connection.Close();
		}
	}
}
