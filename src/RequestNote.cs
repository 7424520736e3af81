/*
 * Persists notes attached to a request as SQL rows built from a NoteRecord struct. A caller gets a
 * record from CreateRecord, fills it and passes it to Submit or Save. Both end in
 * SaveWithConnection, which truncates fields through NormalizeRecord, assigns an Id when the
 * record is new, and runs one statement assembled from resource-string fragments and escaped
 * values. BuildSelectQuery produces the matching read query for one request.
 */
#pragma warning disable 108

using System;

internal sealed class RequestNote : DbHelper
{
	internal const string TableName = "THDRequestNote";
	internal const string TypeCodeP = "P";
	internal const string TypeCodeC = "C";

	internal NoteRecord Record;

	internal struct NoteRecord
	{
		internal DbHelper.OptionsRecord DOStatus;

		internal int Id;
		internal int SecondaryId;
		internal string Title;
		internal string NoteType;
		internal string NoteText;
		internal string Rate;
		internal string Reference;
		internal string Count;
		internal string Total;
		internal int Version;
		internal int RequestId;
		internal System.Nullable<int> AuthorId;
		internal System.Nullable<int> StatusId;
		internal System.Nullable<int> Phase;
		internal System.Nullable<int> Region;
		internal System.Nullable<int> Sequence;
		internal DbHelper.EmailRecord RecordAuditInfo;
	}

	/// <summary>
	/// FillStructFields sets the fields according to initialize. Title and NoteType are then
	/// overwritten with resource-string defaults, so they never keep the filled values.
	/// </summary>
	internal static NoteRecord CreateRecord(bool initialize = false)
	{
		NoteRecord record = FillStructFields<NoteRecord>(initialize);
		record.Title = ResourceStrings.GetString(24031);
		record.NoteType = ResourceStrings.GetString(23893);
		return record;
	}

	/// <summary>
	/// Each listed string field is cut to a length taken from IntConstants, while Rate and the
	/// numeric fields pass through unchanged. The record is a struct copy, so callers must use the
	/// returned value.
	/// </summary>
	internal static NoteRecord NormalizeRecord(NoteRecord record)
	{
		record.Title = DbHelper.TruncateString(record.Title, IntConstants.Value(1));
		record.RecordAuditInfo.CreatedBy = DbHelper.TruncateString(record.RecordAuditInfo.CreatedBy, IntConstants.Value(10));
		record.NoteText = DbHelper.TruncateString(record.NoteText, IntConstants.Value(31));
		record.Count = DbHelper.TruncateString(record.Count, IntConstants.Value(6));
		record.Total = DbHelper.TruncateString(record.Total, IntConstants.Value(6));
		record.RecordAuditInfo.ChangedBy = DbHelper.TruncateString(record.RecordAuditInfo.ChangedBy, IntConstants.Value(10));
		record.NoteType = DbHelper.TruncateString(record.NoteType, IntConstants.Value(1));
		record.Reference = DbHelper.TruncateString(record.Reference, IntConstants.Value(1));
		return record;
	}

	/// <summary>
	/// The closed-flag check runs before saving, so a notification can go out even when the save
	/// then fails. The result compares a 1/0 failure flag, which is 1 when Save returned -1, with
	/// IntConstants.Value(0).
	/// </summary>
	internal static bool Submit(NoteRecord record)
	{
		if (UserRequestDao.GetClosedFlag(record.RequestId) == ResourceStrings.GetString(23681))
		{
			NotificationMailer.BuildAndSendNotification(record.RequestId, IntConstants.Value(15), record.NoteText, record.AuthorId.ToString(), "", "", "");
		}
		return (Save(record) == -1 ? 1 : 0) == IntConstants.Value(0);
	}

	internal static int Save(NoteRecord record)
	{
		return SaveWithConnection(record, null, null);
	}

	/// <summary>
	/// An Id of -1 marks a new note. On success the method returns the Id, and this is the only way
	/// a caller learns a newly allocated Id, because record is a local copy.
	/// </summary>
	internal static int SaveWithConnection(NoteRecord record, System.Data.Common.DbConnection connection, System.Data.Common.DbTransaction transaction)
	{
		record = NormalizeRecord(record);
		if (record.Id == -1)
		{
			record.Id = DatabaseContext.GetInstance(IntConstants.Value(1) != 0).IncrementCounter(ResourceStrings.GetString(23697), "");
		}
		// Fragments and values are stored by index and then joined in array order by
		// string.Concat, so the index, not the order of these assignments, decides where each
		// piece lands in the SQL.
		string[] parts = new string[IntConstants.Value(32)];
		parts[IntConstants.Value(0)] = ResourceStrings.GetString(23729);
		parts[IntConstants.Value(1)] = string.Format(ResourceStrings.GetString(24340), record.Id, DbHelper.GetTenantId());
		parts[IntConstants.Value(4)] = ResourceStrings.GetString(24393);
		parts[IntConstants.Value(13)] = EscapeSqlLiteral(record.Title);
		parts[IntConstants.Value(14)] = ResourceStrings.GetString(24413);
		parts[IntConstants.Value(15)] = EscapeSqlLiteral(record.NoteType);
		parts[IntConstants.Value(16)] = ResourceStrings.GetString(24308);
		parts[IntConstants.Value(9)] = DbHelper.QuoteOrNull(record.NoteText);
		parts[IntConstants.Value(17)] = ResourceStrings.GetString(24307);
		parts[IntConstants.Value(18)] = DbHelper.QuoteOrNull(record.Rate);
		parts[IntConstants.Value(19)] = ResourceStrings.GetString(24076);
		parts[IntConstants.Value(20)] = EscapeSqlLiteral(record.Reference);
		parts[IntConstants.Value(21)] = ResourceStrings.GetString(24075);
		parts[IntConstants.Value(22)] = DbHelper.QuoteOrNull(record.Count);
		parts[IntConstants.Value(23)] = ResourceStrings.GetString(24307);
		parts[IntConstants.Value(10)] = DbHelper.QuoteOrNull(record.Total);
		parts[IntConstants.Value(11)] = ResourceStrings.GetString(24307);
		parts[IntConstants.Value(24)] = string.Format(ResourceStrings.GetString(24071), UnixTime.UnixSecondsNow(), EscapeSqlLiteral(record.RecordAuditInfo.CreatedBy), DbHelper.FormatNullableDouble(record.RecordAuditInfo.RowVersion));
		parts[IntConstants.Value(25)] = string.Format(ResourceStrings.GetString(24080), record.Version, record.RequestId, DbHelper.NullableIntToString(record.AuthorId));
		parts[IntConstants.Value(26)] = ResourceStrings.GetString(24099);
		parts[IntConstants.Value(7)] = DbHelper.NullableIntToString(record.StatusId);
		parts[IntConstants.Value(27)] = ResourceStrings.GetString(24307);
		parts[IntConstants.Value(28)] = DbHelper.NullableIntToString(record.Phase);
		parts[IntConstants.Value(12)] = ResourceStrings.GetString(24307);
		parts[IntConstants.Value(33)] = DbHelper.NullableIntToString(record.Region);
		parts[IntConstants.Value(34)] = ResourceStrings.GetString(24307);
		parts[IntConstants.Value(35)] = DbHelper.NullableIntToString(record.Sequence);
		parts[IntConstants.Value(36)] = ResourceStrings.GetString(24125);
		// The save counts as successful only when the affected-row count equals
		// IntConstants.Value(1). Any other count, including zero, yields -1.
		if (DbHelper.ExecuteNonQuery(string.Concat(parts), connection, transaction) == IntConstants.Value(1))
		{
			return record.Id;
		}
		return -1;
	}

	/// <summary>
	/// The request filter is always present. The reference clause is added only when reference is
	/// non-empty, and a further clause only when includeAll is false.
	/// </summary>
	internal static string BuildSelectQuery(string reference, int requestId, bool includeAll)
	{
		string sql = ResourceStrings.GetString(24152) + string.Format(ResourceStrings.GetString(21507), requestId);
		if (!string.IsNullOrEmpty(reference))
		{
			sql = sql + ResourceStrings.GetString(21555) + EscapeSqlLiteral(reference) + ResourceStrings.GetString(21612);
		}
		if (!includeAll)
		{
			sql += ResourceStrings.GetString(21609);
		}
		return sql;
	}

	/// <summary>
	/// Doubles single quotes so a value stays inside its SQL literal, so it's becomes it''s. A null
	/// value passes through as null.
	/// </summary>
	private static string EscapeSqlLiteral(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}
}
