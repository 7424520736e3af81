/*
 * Maps agent event records between database rows and the AgentEventData struct. Reads go through
 * LoadAgentEvent, which selects one row by id and copies its columns into a default-filled struct.
 * Writes go through Save or SaveInTransaction, which truncate fields with NormalizeFields, take a
 * new id from a counter when Id is -1, and build a single SQL statement. A separate
 * prepared-command path uses CreateCommand to register sized parameters through
 * AddColumnParameters, then SetParameterValues to fill them for each record. CountAgentEvents
 * counts rows after appending DbHelper's tenant filter.
 */
using System;
using System.Data;
using System.Data.Common;

internal sealed class AgentEventRepository : DbHelper
{
	internal const string AgentEventTableName = "TAgentEvent";

	internal static bool IsEnabled = true;

	internal static AgentEventData CreateAgentEvent(bool fillSampleValues = false)
	{
		return DbHelper.FillStructFields<AgentEventData>(fillSampleValues);
	}

	internal static AgentEventData LoadAgentEvent(int id)
	{
		DbConnection connection = ConnectionFactory.CreateDefaultConnection();
		DbDataReader reader = null;
		// Start from a default-filled struct, so a missing row still returns a usable value rather
		// than null; callers cannot tell "not found" from an empty record except by inspecting
		// fields such as Id.
		AgentEventData data = DbHelper.FillStructFields<AgentEventData>(false);
		try
		{
			reader = DbHelper.ExecuteReader(DbHelper.BuildSelectById(ResourceStrings.GetString(91405), id), connection, null, true);
			// Only the first row is read; the select is built by id, so at most one match is
			// expected.
			if (reader.Read())
			{
				data.Id = DbHelper.GetInt32Value(reader, ResourceStrings.GetString(91393));
				data.Priority = DbHelper.GetInt32Value(reader, ResourceStrings.GetString(91476));
				// ToString on the reader value turns a database null into whatever that value's
				// ToString yields rather than a C# null, so string fields are not null-checked
				// afterwards.
				data.Name = reader[ResourceStrings.GetString(91313)].ToString();
				data.Timestamp = DbHelper.GetInt64Value(reader, ResourceStrings.GetString(91464));
				data.Title = reader[ResourceStrings.GetString(91511)].ToString();
				data.Notes = reader[ResourceStrings.GetString(91358)].ToString();
				data.Source = reader[ResourceStrings.GetString(91333)].ToString();
				data.Category = reader[ResourceStrings.GetString(91198)].ToString();
				data.Code = reader[ResourceStrings.GetString(91414)].ToString();
				data.Owner = reader[ResourceStrings.GetString(91202)].ToString();
				data.Location = reader[ResourceStrings.GetString(91327)].ToString();
				data.Subject = reader[ResourceStrings.GetString(91179)].ToString();
				data.Sender = reader[ResourceStrings.GetString(91458)].ToString();
				data.Recipient = reader[ResourceStrings.GetString(91137)].ToString();
				data.Message = reader[ResourceStrings.GetString(91445)].ToString();
				data.Details = reader[ResourceStrings.GetString(91361)].ToString();
				data.RecordAuditInfo = DbHelper.ReadRecordFromReader(reader);
			}
			return data;
		}
		finally
		{
			// Runs on both return and exception, so the connection opened for this read is
			// released even if ExecuteReader or a column lookup throws; reader may still be null
			// at this point if ExecuteReader itself failed.
			DbHelper.CloseReaderAndConnection(connection, reader);
		}
	}

	/// <summary>
	/// AgentEventData is a struct, so the truncations apply to the local copy and only reach the
	/// caller through the return value; callers must assign the result back, as SaveInTransaction
	/// does.
	/// </summary>
	internal static AgentEventData NormalizeFields(AgentEventData data)
	{
		// Name alone passes false as the third argument, so it is truncated differently from the
		// other 30-character fields.
		data.Name = DbHelper.TruncateString(data.Name, 30, false);
		data.Title = DbHelper.TruncateString(data.Title, 30);
		data.Notes = DbHelper.TruncateString(data.Notes, 30);
		data.Source = DbHelper.TruncateString(data.Source, 30);
		data.Category = DbHelper.TruncateString(data.Category, IntConstants.Value(8));
		data.Code = DbHelper.TruncateString(data.Code, 30);
		data.Owner = DbHelper.TruncateString(data.Owner, IntConstants.Value(8));
		data.Location = DbHelper.TruncateString(data.Location, 30);
		data.Subject = DbHelper.TruncateString(data.Subject, 20);
		data.Sender = DbHelper.TruncateString(data.Sender, IntConstants.Value(8));
		data.Recipient = DbHelper.TruncateString(data.Recipient, IntConstants.Value(110));
		data.Message = DbHelper.TruncateString(data.Message, IntConstants.Value(110));
		data.Details = DbHelper.TruncateString(data.Details, IntConstants.Value(110));
		data.RecordAuditInfo.CreatedBy = DbHelper.TruncateString(data.RecordAuditInfo.CreatedBy, IntConstants.Value(8));
		return data;
	}

	internal static void AddColumnParameters(DbCommand command, int mode)
	{
		// Registers 16 column parameters in a fixed order; the string sizes mirror the truncation
		// lengths in NormalizeFields (for example Subject 20, Name 30), so normalized values fit
		// their parameters.
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(92065), DbType.Int32, 15));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(91941), DbType.Int32, 15));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(91914), DbType.String, 30));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(92020), DbType.Int32, 15));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(91790), DbType.String, 30));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(91781), DbType.String, 30));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(92115), DbType.String, 30));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(92132), DbType.String, IntConstants.Value(8)));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(72985), DbType.String, 30));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(92104), DbType.String, IntConstants.Value(8)));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(72978), DbType.String, 30));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(91992), DbType.String, 20));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(92159), DbType.String, IntConstants.Value(8)));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(92001), DbType.String, IntConstants.Value(110)));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(91955), DbType.String, IntConstants.Value(110)));
		command.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(91799), DbType.String, IntConstants.Value(110)));
		// Mode-dependent extra parameters are added last, after the column set, by DbHelper.
		DbHelper.AddParameters(command, mode);
	}

	internal static void SetParameterValues(AgentEventData data, DbCommand command, int mode)
	{
		// Only in mode 2 does a record still marked -1 get a fresh id from the counter; in any
		// other mode -1 is bound as is. Because data is passed by value, the new id is visible to
		// the caller only through the bound parameter.
		if (mode == 2 && data.Id == -1)
		{
			data.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(73021), "");
		}
		// Parameters are looked up by name, so each key here must resolve to a name registered in
		// AddColumnParameters or the indexer lookup fails.
		command.Parameters[ResourceStrings.GetString(73009)].Value = DbHelper.NullableIntToDbValue(data.Id);
		command.Parameters[ResourceStrings.GetString(73367)].Value = DbHelper.NullableIntToDbValue(DbHelper.GetTenantId());
		command.Parameters[ResourceStrings.GetString(73228)].Value = DbHelper.StringToDbValue(data.Name);
		command.Parameters[ResourceStrings.GetString(73693)].Value = DbHelper.NullableLongToDbValue(data.Timestamp);
		command.Parameters[ResourceStrings.GetString(73050)].Value = DbHelper.StringToDbValue(data.Title);
		command.Parameters[ResourceStrings.GetString(73398)].Value = DbHelper.StringToDbValue(data.Notes);
		command.Parameters[ResourceStrings.GetString(73259)].Value = DbHelper.StringToDbValue(data.Source);
		command.Parameters[ResourceStrings.GetString(73450)].Value = DbHelper.StringToDbValue(data.Category);
		command.Parameters[ResourceStrings.GetString(73410)].Value = DbHelper.StringToDbValue(data.Code);
		command.Parameters[ResourceStrings.GetString(73383)].Value = DbHelper.StringToDbValue(data.Owner);
		command.Parameters[ResourceStrings.GetString(73346)].Value = DbHelper.StringToDbValue(data.Location);
		command.Parameters[ResourceStrings.GetString(73422)].Value = DbHelper.StringToDbValue(data.Subject);
		command.Parameters[ResourceStrings.GetString(73353)].Value = DbHelper.StringToDbValue(data.Sender);
		command.Parameters[ResourceStrings.GetString(73574)].Value = DbHelper.StringToDbValue(data.Recipient);
		command.Parameters[ResourceStrings.GetString(73058)].Value = DbHelper.StringToDbValue(data.Message);
		command.Parameters[ResourceStrings.GetString(73565)].Value = DbHelper.StringToDbValue(data.Details);
		DbHelper.AddParameterValues(command, mode);
	}

	/// <summary>
	/// Saves outside any caller-supplied transaction by passing null for both connection and
	/// transaction.
	/// </summary>
	internal static int Save(AgentEventData data)
	{
		return SaveInTransaction(data, null, null);
	}

	internal static int SaveInTransaction(AgentEventData data, DbConnection connection, DbTransaction transaction)
	{
		data = NormalizeFields(data);
		// -1 marks a record not yet stored; it is replaced by the next counter value before the id
		// is written into the SQL text.
		if (data.Id == -1)
		{
			data.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(73313), "");
		}
		// Text fields go into the statement inline, while Name is bound through the "@Name"
		// placeholder and the parameter created in the ExecuteNonQuery call below.
		string sql = string.Concat(new string[]
		{
			ResourceStrings.GetString(73335),
			Environment.NewLine,
			ResourceStrings.GetString(71830),
			string.Format(ResourceStrings.GetString(71215), data.Id, DbHelper.GetTenantId()),
			string.Format(ResourceStrings.GetString(70382), "@Name", data.Timestamp),
			ResourceStrings.GetString(70147),
			EscapeQuotes(data.Title),
			ResourceStrings.GetString(70175),
			EscapeQuotes(data.Notes),
			ResourceStrings.GetString(70175),
			EscapeQuotes(data.Source),
			ResourceStrings.GetString(70170),
			DbHelper.QuoteOrNull(data.Category),
			ResourceStrings.GetString(70160),
			DbHelper.QuoteOrNull(data.Code),
			ResourceStrings.GetString(70160),
			DbHelper.QuoteOrNull(data.Owner),
			ResourceStrings.GetString(70160),
			DbHelper.QuoteOrNull(data.Location),
			ResourceStrings.GetString(70160),
			DbHelper.QuoteOrNull(data.Subject),
			ResourceStrings.GetString(70189),
			DbHelper.QuoteOrNull(data.Sender),
			ResourceStrings.GetString(70189),
			DbHelper.QuoteOrNull(data.Recipient),
			ResourceStrings.GetString(70160),
			DbHelper.QuoteOrNull(data.Message),
			ResourceStrings.GetString(70160),
			DbHelper.QuoteOrNull(data.Details),
			ResourceStrings.GetString(70160),
			string.Format(ResourceStrings.GetString(70184), UnixTime.UnixSecondsNow(), DbHelper.GetNullText(), DbHelper.FormatNullableDouble(data.RecordAuditInfo.RowVersion)),
			ResourceStrings.GetString(70260)
		});
		// Success means exactly one affected row; zero rows or more than one both return -1, and
		// the returned id is the only way the caller learns a newly allocated id, since data is a
		// copy.
		if (DbHelper.ExecuteNonQuery(sql, connection, transaction, DbHelper.CreateParameter("Name", data.Name)) == 1)
		{
			return data.Id;
		}
		return -1;
	}

	/// <summary>
	/// Doubles each single quote for embedding inside a quoted SQL literal, e.g. it's becomes
	/// it''s; null passes through as null.
	/// </summary>
	private static string EscapeQuotes(string value)
	{
		if (value == null)
		{
			return null;
		}
		return value.Replace("'", "''");
	}

	internal static DbCommand CreateCommand(DbConnection connection)
	{
		DbCommand command = DbHelper.CreateCommand(ResourceStrings.GetString(69039) + Environment.NewLine + ResourceStrings.GetString(68859), connection);
		AddColumnParameters(command, 2);
		// The connection is opened here and stays open with the returned command, so the caller
		// owns closing it. Parameters are added before Prepare because preparing needs their types
		// and sizes.
		connection.Open();
		command.Prepare();
		return command;
	}

	internal static int CountAgentEvents(int mode, int excludedId)
	{
		string sql = ResourceStrings.GetString(69384);
		sql += DbHelper.BuildTenantFilter("");
		// Mode 3 adds a clause built from excludedId; other modes count using the tenant filter
		// alone.
		if (mode == 3)
		{
			sql += string.Format(ResourceStrings.GetString(69470), excludedId);
		}
		return DbHelper.ExecuteScalarInt(sql, null);
	}

	/// <summary>
	/// Value type: every method that changes a record returns the changed copy instead of updating
	/// the caller's variable.
	/// </summary>
	internal struct AgentEventData
	{
		internal DbHelper.OptionsRecord DOStatus;

		internal int Id;

		internal int Priority;

		internal string Name;

		internal long Timestamp;

		internal string Title;

		internal string Notes;

		internal string Source;

		internal string Category;

		internal string Code;

		internal string Owner;

		internal string Location;

		internal string Subject;

		internal string Sender;

		internal string Recipient;

		internal string Message;

		internal string Details;

		/// <summary>
		/// Filled by ReadRecordFromReader on load; its CreatedBy is truncated in NormalizeFields
		/// and its RowVersion is formatted into the save statement.
		/// </summary>
		internal DbHelper.EmailRecord RecordAuditInfo;
	}
}
