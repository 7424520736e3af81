/*
 * Keeps one shared SQL Server connection behind a lazily created singleton and uses it for
 * per-table key counters. IncrementCounter runs its read-then-write inside a transaction, under
 * the same lock that guards creation and Reset. It commits only when the result is not -1. The
 * connection, reader and LastError are static, so every caller shares them. GetLastKey and
 * IncrementCounter catch exceptions, store the message in LastError and return -1.
 */
using System;

internal sealed class DatabaseContext
{
	private static DatabaseContext instance = null;

	private static System.Data.Common.DbConnection connection = null;

	private static System.Data.Common.DbDataReader reader = null;

	private static readonly object syncRoot = new object();

	internal static string LastError = "";

	private DatabaseContext(bool openConnection = true)
	{
		if (openConnection)
		{
			connection = ConnectionFactory.OpenDefaultConnection();
		}
	}

	/// <summary>
	/// The flag only matters on the first call; later calls return the existing instance whatever
	/// they pass.
	/// </summary>
	internal static DatabaseContext GetInstance(bool openConnection = true)
	{
		lock (syncRoot)
		{
			if (instance == null)
			{
				instance = new DatabaseContext(openConnection);
			}
		}
		return instance;
	}

	internal void Reconnect()
	{
		CloseConnection();
		connection = ConnectionFactory.OpenDefaultConnection();
	}

	internal void CloseConnection()
	{
		ConnectionFactory.CloseConnection(connection);
		connection = null;
	}

	/// <summary>
	/// Clears the singleton so the next GetInstance builds a new one and reopens the connection if
	/// asked.
	/// </summary>
	internal void Reset()
	{
		lock (syncRoot)
		{
			CloseConnection();
			instance = null;
		}
	}

	internal int GetLastKey(string tableName)
	{
		try
		{
			string sql = ResourceStrings.GetString(82160) + ResourceStrings.GetString(82034);
			// A null scalar also becomes -1, so callers cannot tell an empty result from a
			// failure.
			return DbHelper.TryExecuteScalarInt(sql, connection, null, null, DbHelper.CreateParameter("TableName", tableName)).GetValueOrDefault(-1);
		}
		catch (Exception ex)
		{
			LastError = ex.Message;
			return -1;
		}
	}

	internal int IncrementCounterAndLock(string tableName)
	{
		// Passing the machine's host name makes the stored marker the locked value, which a later
		// IncrementCounter call on that table refuses.
		return IncrementCounter(tableName, System.Net.Dns.GetHostName());
	}

	internal int IncrementCounter(string tableName, string hostname = "")
	{
		lock (syncRoot)
		{
			int num = -1;
			System.Data.Common.DbTransaction dbTransaction = null;
			try
			{
				if (connection.State == System.Data.ConnectionState.Closed)
				{
					connection.Open();
				}
				dbTransaction = connection.BeginTransaction();

				reader = DbHelper.ExecuteReader(
					ResourceStrings.GetString(82863)
					, dbTransaction.Connection, dbTransaction, true, DbHelper.CreateParameter("TableName", tableName)
					);

				if (reader.Read() && !reader.IsDBNull(0))
				{
					// The counter is the stored value plus one, so a stored 41 yields 42.
					num = Convert.ToInt32(reader[ResourceStrings.GetString(82557)]) + 1;
					// When the row already holds the locked marker, the call returns -1, which
					// makes the finally block roll back.
					if (reader.GetString(1) == ResourceStrings.GetString(97636))
					{
						LastError = ResourceStrings.GetString(97638) + hostname + ResourceStrings.GetString(97412);
						num = -1;
						return num;
					}
					reader.Close();
					// The written value is at least 1: a stored -1 gives num 0, which is written
					// as 1 but returned as 0.
					DbHelper.ExecuteNonQuery(
						string.Format(
							ResourceStrings.GetString(97409),
							(num < 1) ? 1 : num,
							(hostname == "") ? ResourceStrings.GetString(97354) : ResourceStrings.GetString(97636),
							DbHelper.QuoteOrNull(hostname)
							), dbTransaction.Connection, dbTransaction, DbHelper.CreateParameter("TableName", tableName)
						);
					return num;
				}
				reader.Close();
				int? lastKey = DbHelper.TryExecuteScalarInt(
					ResourceStrings.GetString(97389)
					, dbTransaction.Connection, dbTransaction, null);
				// With no existing key the lifted addition yields null and newKey becomes 1; a
				// last key of 9 gives 10.
				int newKey = (lastKey + 1) ?? 1;
				DbHelper.ExecuteNonQuery(
					string.Format(
						ResourceStrings.GetString(98248),
						newKey,
						(hostname == "") ? ResourceStrings.GetString(97354) : ResourceStrings.GetString(97636),
						DbHelper.QuoteOrNull(hostname)
						), dbTransaction.Connection, dbTransaction, DbHelper.CreateParameter("TableName", tableName)
					);
				// A newly created row reports 1 to the caller, whatever newKey was written.
				num = 1;
				return num;
			}
			catch (Exception ex)
			{
				LastError = ex.Message;
				Console.WriteLine(ex.Message);
				num = -1;
				return num;
			}
			finally
			{
				// The reader is closed here too because the locked-marker path returns before
				// closing it.
				reader?.Close();
				if (dbTransaction != null)
				{
					if (num != -1)
					{
						dbTransaction.Commit();
					}
					else
					{
						dbTransaction.Rollback();
					}
				}
			}
		}
	}

	internal bool SetLastKey(string tableName, int lastKey)
	{
		// The key is formatted into the SQL text while the table name travels as a parameter;
		// exceptions propagate, and otherwise the method returns true.
		DbHelper.ExecuteNonQuery(string.Format(ResourceStrings.GetString(96637), lastKey), connection, null, DbHelper.CreateParameter("TableName", tableName));
		return true;
	}
}
