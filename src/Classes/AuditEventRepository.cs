/*
 * Reads, inserts and updates application audit event rows through the DbHelper base helpers, with
 * SQL text and column names taken from ResourceStrings. Events travel as AuditEventRecord structs:
 * emptyTApplicationEvent builds a blank one, normalizeTApplicationEvent truncates its strings, and
 * APEVEventIDAdd formats them into an insert statement, assigning a counter-based id when none is
 * set. Each Add...Event helper passes a priority, category, source and usually a built context
 * string to AddEvent. AddEvent turns off DbHelper's logging and trace flags around the insert and
 * restores them afterwards. BuildEventsQuery assembles a tenant-filtered select limited to the
 * chosen levels.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

internal sealed class AuditEventRepository : DbHelper
{
	internal const string ApplicationEventTypeName = "TApplicationEvent";

	/// <summary>
	/// Static and mutable, so any code can change it after the static constructor sets it.
	/// </summary>
	internal static bool IsTracingEnabled;

	internal const string InfoLevelCode = "I";

	internal const string WarningLevelCode = "W";

	internal const string ErrorLevelCode = "E";

	/// <summary>
	/// Only the field reference is readonly; the list itself can still be changed by callers
	/// holding it.
	/// </summary>
	internal static readonly List<string> LevelCodes;

	internal static readonly List<string> OptionalColumns;

	/// <summary>
	/// Runs once before the first use of the class and fills both lists, so they are never null
	/// when read.
	/// </summary>
	static AuditEventRepository()
	{
		IsTracingEnabled = IntConstants.Value(1) != 0;
		LevelCodes = new List<string>
		{
			ResourceStrings.GetString(84498),
			ResourceStrings.GetString(84524),
			ResourceStrings.GetString(84526)
		};
		OptionalColumns = new List<string>
		{
			ResourceStrings.GetString(84520),
			ResourceStrings.GetString(84559),
			ResourceStrings.GetString(84561),
			ResourceStrings.GetString(84579),
			ResourceStrings.GetString(84594),
			ResourceStrings.GetString(83328),
			ResourceStrings.GetString(83355),
			ResourceStrings.GetString(83366),
			ResourceStrings.GetString(83378),
			ResourceStrings.GetString(83417),
			ResourceStrings.GetString(83435),
			ResourceStrings.GetString(83209),
			ResourceStrings.GetString(83228),
			ResourceStrings.GetString(83245),
			ResourceStrings.GetString(83262),
			ResourceStrings.GetString(83279),
			ResourceStrings.GetString(83295),
			ResourceStrings.GetString(83311),
			ResourceStrings.GetString(83323),
			ResourceStrings.GetString(83073),
			ResourceStrings.GetString(83117),
			ResourceStrings.GetString(83106),
			ResourceStrings.GetString(83150)
		};
	}

	/// <summary>
	/// FillStructFields presets the struct's fields according to initialize, then EventName gets a
	/// fixed default; callers overwrite EventName when they need their own name.
	/// </summary>
	internal static AuditEventRepository.AuditEventRecord emptyTApplicationEvent(bool initialize = false)
	{
		AuditEventRepository.AuditEventRecord record = DbHelper.FillStructFields<AuditEventRepository.AuditEventRecord>(initialize);
		record.EventName = ResourceStrings.GetString(87302);
		return record;
	}

	/// <summary>
	/// Returns the blank record from emptyTApplicationEvent when no row matches lID, so callers
	/// must check Id rather than expect a null.
	/// </summary>
	internal static AuditEventRepository.AuditEventRecord APEVEventIDGetRecord(int lID)
	{
		DbConnection dbConnection = ConnectionFactory.CreateDefaultConnection();
		DbDataReader dbDataReader = DbHelper.ExecuteReader(DbHelper.BuildSelectById(ResourceStrings.GetString(87371), lID), dbConnection, null, IntConstants.Value(1) != 0);
		// Built before the read so the no-row case still returns a fully initialised struct.
		AuditEventRepository.AuditEventRecord result = AuditEventRepository.emptyTApplicationEvent(IntConstants.Value(0) != 0);
		try
		{
			// Only the first row is read; an id is expected to match at most one row.
			if (dbDataReader.Read())
			{
				// Numeric columns go through GetValueOrNull, while text columns use ToString on
				// the reader value, which turns a database NULL (DBNull) into an empty string.
				result.Id = DbHelper.GetValueOrNull<int>(dbDataReader, ResourceStrings.GetString(87377));
				result.SequenceNumber = DbHelper.GetValueOrNull<int>(dbDataReader, ResourceStrings.GetString(87733));
				result.EventName = dbDataReader[ResourceStrings.GetString(87961)].ToString();
				result.Category = dbDataReader[ResourceStrings.GetString(87212)].ToString();
				result.Priority = DbHelper.GetValueOrNull<int>(dbDataReader, ResourceStrings.GetString(87992));
				result.Source = dbDataReader[ResourceStrings.GetString(87270)].ToString();
				result.UserName = dbDataReader[ResourceStrings.GetString(87093)].ToString();
				result.HostName = dbDataReader[ResourceStrings.GetString(87151)].ToString();
				result.ProcessName = dbDataReader[ResourceStrings.GetString(87958)].ToString();
				result.ThreadName = dbDataReader[ResourceStrings.GetString(87044)].ToString();
				result.ClientAddress = dbDataReader[ResourceStrings.GetString(87107)].ToString();
				result.SessionId = dbDataReader[ResourceStrings.GetString(87951)].ToString();
				result.RequestPath = dbDataReader[ResourceStrings.GetString(87206)].ToString();
				result.ErrorMessage = dbDataReader[ResourceStrings.GetString(88009)].ToString();
				result.Details = dbDataReader[ResourceStrings.GetString(87247)].ToString();
				result.Location = dbDataReader[ResourceStrings.GetString(87978)].ToString();
				result.Reference = dbDataReader[ResourceStrings.GetString(87168)].ToString();
				result.Description = dbDataReader[ResourceStrings.GetString(87936)].ToString();
				result.Context = dbDataReader[ResourceStrings.GetString(87259)].ToString();
				// Only CreatedAt, CreatedBy and RowVersion of RecordAuditInfo are filled here; its
				// other fields keep the values set by emptyTApplicationEvent.
				result.RecordAuditInfo.CreatedAt = DbHelper.GetValueOrNull<long>(dbDataReader, ResourceStrings.GetString(87285));
				result.RecordAuditInfo.CreatedBy = dbDataReader[ResourceStrings.GetString(87221)].ToString();
				result.RecordAuditInfo.RowVersion = DbHelper.GetValueOrNull<long>(dbDataReader, ResourceStrings.GetString(87758));
			}
		}
		finally
		{
			// Closes the reader and the connection even when a column lookup throws, since the
			// connection was created just for this call.
			DbHelper.CloseReaderAndConnection(dbConnection, dbDataReader);
		}
		return result;
	}

	/// <summary>
	/// AuditEventRecord is a struct, so m is a copy and the caller must use the returned value;
	/// APEVEventIDAdd reassigns m for this reason.
	/// </summary>
	internal static AuditEventRepository.AuditEventRecord normalizeTApplicationEvent(AuditEventRepository.AuditEventRecord m)
	{
		// Each string is cut to its own maximum length so the insert does not fail on over-long
		// values; Priority, Id and the numeric audit fields are left unchanged.
		m.EventName = DbHelper.TruncateString(m.EventName, IntConstants.Value(7));
		m.Category = DbHelper.TruncateString(m.Category, IntConstants.Value(8));
		m.Source = DbHelper.TruncateString(m.Source, IntConstants.Value(1));
		m.UserName = DbHelper.TruncateString(m.UserName, IntConstants.Value(8));
		m.HostName = DbHelper.TruncateString(m.HostName, IntConstants.Value(50));
		m.ProcessName = DbHelper.TruncateString(m.ProcessName, IntConstants.Value(8));
		m.ThreadName = DbHelper.TruncateString(m.ThreadName, IntConstants.Value(50));
		m.ClientAddress = DbHelper.TruncateString(m.ClientAddress, IntConstants.Value(8));
		m.SessionId = DbHelper.TruncateString(m.SessionId, IntConstants.Value(7));
		m.RequestPath = DbHelper.TruncateString(m.RequestPath, IntConstants.Value(7));
		m.ErrorMessage = DbHelper.TruncateString(m.ErrorMessage, IntConstants.Value(8));
		m.Details = DbHelper.TruncateString(m.Details, IntConstants.Value(7));
		m.Location = DbHelper.TruncateString(m.Location, IntConstants.Value(7));
		m.Reference = DbHelper.TruncateString(m.Reference, IntConstants.Value(7));
		m.Description = DbHelper.TruncateString(m.Description, IntConstants.Value(1));
		m.Context = DbHelper.TruncateString(m.Context, IntConstants.Value(47));
		m.RecordAuditInfo.CreatedBy = DbHelper.TruncateString(m.RecordAuditInfo.CreatedBy, IntConstants.Value(10));
		m.RecordAuditInfo.ChangedBy = DbHelper.TruncateString(m.RecordAuditInfo.ChangedBy, IntConstants.Value(10));
		return m;
	}

	/// <summary>
	/// Returns the id that was written, or -1 when the statement does not report the expected row
	/// count.
	/// </summary>
	internal static int APEVEventIDAdd(AuditEventRepository.AuditEventRecord m)
	{
		m = AuditEventRepository.normalizeTApplicationEvent(m);
		// Ids at or below the threshold count as unset and are replaced by the next value of a
		// named database counter, so passing -1, as AddEvent does, always draws a new id.
		if (m.Id <= IntConstants.Value(0))
		{
			m.Id = DatabaseContext.GetInstance(IntConstants.Value(1) != 0).IncrementCounter(ResourceStrings.GetString(86443), "");
		}
		string format = ResourceStrings.GetString(86453);
		// Placeholders in the format string are filled by slot position, not by field order. A
		// slot left unassigned stays null, and string.Format writes null as an empty string.
		object[] array = new object[IntConstants.Value(28)];
		array[IntConstants.Value(0)] = m.Id;
		array[IntConstants.Value(1)] = DbHelper.GetTenantId();
		array[IntConstants.Value(4)] = m.EventName;
		array[IntConstants.Value(13)] = m.Category;
		array[IntConstants.Value(14)] = m.Priority;
		array[IntConstants.Value(15)] = m.Source;
		// Text fields are passed through QuoteOrNull before being placed in the SQL text.
		// EventName, Category, Source and Description are inserted as they are.
		array[IntConstants.Value(16)] = DbHelper.QuoteOrNull(m.UserName);
		array[IntConstants.Value(9)] = DbHelper.QuoteOrNull(m.HostName);
		array[IntConstants.Value(17)] = DbHelper.QuoteOrNull(m.ProcessName);
		array[IntConstants.Value(18)] = DbHelper.QuoteOrNull(m.ThreadName);
		array[IntConstants.Value(19)] = DbHelper.QuoteOrNull(m.ClientAddress);
		array[IntConstants.Value(20)] = DbHelper.QuoteOrNull(m.SessionId);
		array[IntConstants.Value(21)] = DbHelper.QuoteOrNull(m.RequestPath);
		array[IntConstants.Value(22)] = DbHelper.QuoteOrNull(m.ErrorMessage);
		array[IntConstants.Value(23)] = DbHelper.QuoteOrNull(m.Details);
		array[IntConstants.Value(10)] = DbHelper.QuoteOrNull(m.Location);
		array[IntConstants.Value(11)] = DbHelper.QuoteOrNull(m.Reference);
		array[IntConstants.Value(24)] = DbHelper.QuoteOrNull(m.Context);
		array[IntConstants.Value(25)] = m.Description;
		// The creation time comes from the current Unix seconds when inserting, not from the
		// record's CreatedAt.
		array[IntConstants.Value(26)] = UnixTime.UnixSecondsNow();
		array[IntConstants.Value(7)] = DbHelper.GetNullText();
		array[IntConstants.Value(27)] = DbHelper.FormatNullableDouble(m.RecordAuditInfo.RowVersion);
		// The SQL is built by plain string formatting, so every value is already embedded in the
		// text when it runs.
		if (DbHelper.ExecuteNonQuery(string.Format(format, array), null, null) == IntConstants.Value(1))
		{
			return m.Id;
		}
		return -1;
	}

	internal static bool APEVEventIDExists(int piID)
	{
		return DbHelper.RecordExists(ResourceStrings.GetString(86866), piID);
	}

	/// <summary>
	/// Builds an update statement from a fixed prefix and the tenant filter. The row-version
	/// condition is added only when piRowVersion is above the threshold, so 0 or a negative value
	/// leaves the statement limited by the tenant filter alone.
	/// </summary>
	internal static bool APEVEventIDUpdByRowVersion(long piRowVersion)
	{
		string text = ResourceStrings.GetString(86896);
		text += DbHelper.BuildTenantFilter("");
		if (piRowVersion > IntConstants.Value(0))
		{
			text += string.Format(ResourceStrings.GetString(86728), piRowVersion);
		}
		// Success means the statement reports one affected row; a larger count also returns false.
		return DbHelper.ExecuteNonQuery(text, null, null) == IntConstants.Value(1);
	}

	/// <summary>
	/// Maps a level code to its message text by checking it against three fixed codes in order; any
	/// other code, including null, returns an empty string.
	/// </summary>
	internal static string APEVGetEventTypeMessage(string levelCode)
	{
		if (levelCode == ResourceStrings.GetString(86560))
		{
			return ResourceStrings.GetString(85625);
		}
		if (levelCode == ResourceStrings.GetString(85629))
		{
			return ResourceStrings.GetString(84365);
		}
		if (levelCode == ResourceStrings.GetString(85631))
		{
			return ResourceStrings.GetString(84357);
		}
		return "";
	}

	/// <summary>
	/// Builds a fresh record with Id -1, so APEVEventIDAdd always assigns a new counter id, and
	/// fills it with a fixed event name and description plus the caller's values.
	/// </summary>
	internal static bool AddEvent(int priority, string category, string source, string context)
	{
		AuditEventRepository.AuditEventRecord record = AuditEventRepository.emptyTApplicationEvent(IntConstants.Value(0) != 0);
		record.Id = -1;
		record.EventName = ResourceStrings.GetString(84355);
		record.Description = ResourceStrings.GetString(84381);
		record.Priority = priority;
		record.Category = category;
		record.Source = source;
		record.Context = context;
		// The current flags are saved so the finally block can restore them even if the insert
		// throws.
		bool loggingEnabled = DbHelper.IsLoggingEnabled;
		bool traceEnabled = DbHelper.IsTraceEnabled;
		bool result;
		try
		{
			// Logging and trace are turned off during the insert. Without this, the insert's own
			// SQL could be logged as well.
			DbHelper.IsLoggingEnabled = IntConstants.Value(0) != 0;
			DbHelper.IsTraceEnabled = IntConstants.Value(0) != 0;
			// The flag is 1 when APEVEventIDAdd returned -1, and it is then compared with
			// IntConstants.Value(0) to give the result.
			result = (AuditEventRepository.APEVEventIDAdd(record) == -1 ? 1 : 0) == IntConstants.Value(0);
		}
		finally
		{
			DbHelper.IsLoggingEnabled = loggingEnabled;
			DbHelper.IsTraceEnabled = traceEnabled;
		}
		return result;
	}

	internal static bool AddDatabaseErrorEvent(string sql, string errorMessage)
	{
		// The SQL text and the error message are joined into one context string with fixed labels
		// between them.
		string context = ResourceStrings.GetString(84403) + sql + ResourceStrings.GetString(84463) + errorMessage;
		return AuditEventRepository.AddEvent(IntConstants.Value(13), ResourceStrings.GetString(84449), ResourceStrings.GetString(84226), context);
	}

	internal static bool AddFileSystemEvent(string first, string second)
	{
		string context = ResourceStrings.GetString(84241) + first + ResourceStrings.GetString(84295) + second;
		return AuditEventRepository.AddEvent(IntConstants.Value(14), ResourceStrings.GetString(84289), ResourceStrings.GetString(84304), context);
	}

	internal static bool AddServiceStartedEvent()
	{
		return AuditEventRepository.AddEvent(IntConstants.Value(17), ResourceStrings.GetString(84306), ResourceStrings.GetString(84348), "");
	}

	/// <summary>
	/// The flags are set and restored within this method. AddEvent then turns them off again on its
	/// own for the actual insert.
	/// </summary>
	internal static bool AddEscapedEvent(string value, string extra)
	{
		bool loggingEnabled = DbHelper.IsLoggingEnabled;
		bool traceEnabled = DbHelper.IsTraceEnabled;
		DbHelper.IsLoggingEnabled = IntConstants.Value(0) != 0;
		// Single quotes in value are escaped before the value is embedded, because the context
		// later ends up in formatted SQL text.
		string context = string.Concat(ResourceStrings.GetString(84350), TextUtil.EscapeSqlQuotes(value), ResourceStrings.GetString(84100));
		DbHelper.IsTraceEnabled = IntConstants.Value(0) != 0;
		// Only an empty string skips this step; a null extra still adds the separator, and
		// string.Concat treats the null as empty.
		if (extra != "")
		{
			context = string.Concat(context, ResourceStrings.GetString(84123), extra);
		}
		// Replaces one fixed substring everywhere in the context, including in extra, which was
		// not escaped.
		context = context.Replace(ResourceStrings.GetString(84141), ResourceStrings.GetString(84100));
		DbHelper.IsLoggingEnabled = loggingEnabled;
		DbHelper.IsTraceEnabled = traceEnabled;
		return AuditEventRepository.AddEvent(IntConstants.Value(19), ResourceStrings.GetString(84143), ResourceStrings.GetString(84144), context);
	}

	internal static bool AddRequestCreatedEvent(string value)
	{
		string context = ResourceStrings.GetString(84191) + value + ResourceStrings.GetString(84203);
		return AuditEventRepository.AddEvent(IntConstants.Value(28), ResourceStrings.GetString(84197), ResourceStrings.GetString(83980), context);
	}

	internal static bool AddMailReceivedEvent(string value, string attachment)
	{
		string context = ResourceStrings.GetString(83982) + value + ResourceStrings.GetString(83993);
		// The attachment part is added only for non-blank values, so null, "" and "   " all give a
		// context with just value.
		if (!string.IsNullOrWhiteSpace(attachment))
		{
			context = context + ResourceStrings.GetString(83995) + attachment + ResourceStrings.GetString(83993);
		}
		return AuditEventRepository.AddEvent(IntConstants.Value(28), ResourceStrings.GetString(84011), ResourceStrings.GetString(84018), context);
	}

	internal static bool AddMailSentEvent(string recipient, string subject)
	{
		string context = ResourceStrings.GetString(84059) + recipient + ResourceStrings.GetString(84089);
		// As with attachments, a blank or null subject leaves only the recipient part in the
		// context.
		if (!string.IsNullOrWhiteSpace(subject))
		{
			context = context + ResourceStrings.GetString(84091) + subject + ResourceStrings.GetString(84089);
		}
		return AuditEventRepository.AddEvent(IntConstants.Value(12), ResourceStrings.GetString(84875), ResourceStrings.GetString(84882), context);
	}

	internal static bool AddDeputyEvent(string value)
	{
		string context = ResourceStrings.GetString(84910) + value + ResourceStrings.GetString(84921);
		return AuditEventRepository.AddEvent(IntConstants.Value(51), ResourceStrings.GetString(84923), ResourceStrings.GetString(84949), context);
	}

	internal static bool AddAgentEventFileEvent(string value)
	{
		string context = ResourceStrings.GetString(84960) + value + ResourceStrings.GetString(84747);
		return AuditEventRepository.AddEvent(IntConstants.Value(75), ResourceStrings.GetString(84741), ResourceStrings.GetString(84792), context);
	}

	internal static string GetEventsQuery()
	{
		// Every events query starts from a fixed select plus the current tenant filter, so results
		// never cross tenants.
		return ResourceStrings.GetString(84794) + DbHelper.BuildTenantFilter("");
	}

	/// <summary>
	/// Each true flag adds one level condition. For example, includeWarnings and includeErrors
	/// alone give two conditions joined by the fixed separator and wrapped in the fixed prefix and
	/// suffix.
	/// </summary>
	internal static string BuildEventsQuery(bool includeInformation, bool includeWarnings, bool includeErrors)
	{
		List<string> conditions = new List<string>();
		string query = AuditEventRepository.GetEventsQuery();
		if (includeInformation)
		{
			conditions.Add(ResourceStrings.GetString(84720));
		}
		if (includeWarnings)
		{
			conditions.Add(ResourceStrings.GetString(84722));
		}
		if (includeErrors)
		{
			conditions.Add(ResourceStrings.GetString(84492));
		}
		if (conditions.Count > IntConstants.Value(0))
		{
			query = string.Concat(query, ResourceStrings.GetString(84494), StringHelpers.BuildStringList(ResourceStrings.GetString(84484), conditions, IntConstants.Value(0) != 0), ResourceStrings.GetString(84510));
		}
		else
		{
			// With no level selected, a different fixed suffix is added instead of an empty
			// condition group.
			query += ResourceStrings.GetString(84504);
		}
		return query;
	}

	/// <summary>
	/// A value type: passing or assigning a record copies its fields, so changes made inside a
	/// method are lost unless the record is returned.
	/// </summary>
	internal struct AuditEventRecord
	{
		internal DbHelper.OptionsRecord DOStatus;

		internal int Id;

		internal int SequenceNumber;

		internal string EventName;

		internal string Category;

		internal int Priority;

		internal string Source;

		internal string UserName;

		internal string HostName;

		internal string ProcessName;

		internal string ThreadName;

		internal string ClientAddress;

		internal string SessionId;

		internal string RequestPath;

		internal string ErrorMessage;

		internal string Details;

		internal string Location;

		internal string Reference;

		internal string Description;

		internal string Context;

		/// <summary>
		/// Holds the row's created time, creator, changer and row version;
		/// normalizeTApplicationEvent truncates its CreatedBy and ChangedBy.
		/// </summary>
		internal DbHelper.EmailRecord RecordAuditInfo;
	}
}
