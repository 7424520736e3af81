/*
 * Reads, creates, updates and looks up person rows through the DbHelper base, taking most SQL
 * fragments and column names from ResourceStrings by number. A PersonRecord struct carries the
 * data between steps. InitializeRecord fills it with defaults and LoadPerson overlays one row on
 * those defaults. SavePerson and UpdatePerson first pass it through TrimFields, then format its
 * values into a stored SQL template, sending the reference number and group as the named
 * parameters @PersNo and @UserGroup. The lookup helpers build their filters by concatenation,
 * append a tenant filter where shown, and fall back to -1 or an empty string when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

/// <summary>
/// Every member is static, so the class is used only through the type name and keeps no
/// per-instance state.
/// </summary>
internal sealed class PersonStore : DbHelper
{
	/// <summary>
	/// Several of the single-letter codes below share a letter (StatusCode, SexCode and SuffixCode
	/// are all "S"; ActiveCode, AddressCode, AltCode and AccountCode are all "A"), so a stored
	/// value alone cannot tell which constant produced it.
	/// </summary>
	internal const string PersonTypeName = "TPerson";
	/// <summary>
	/// Mutable static flag shared by all callers in the process; it starts as true.
	/// </summary>
	internal static bool IsEnabled = true;
	internal const string ActiveCode = "A";
	internal const string LastCode = "L";
	internal const string RegionCode = "R";
	internal const string HomeCode = "H";
	internal const string StatusCode = "S";
	internal const string UnitCode = "U";

	internal const string SexCode = "S";
	internal const string MailCode = "M";
	internal const string PhoneCode = "P";
	internal const string AddressCode = "A";
	internal const string MiddleCode = "M";
	internal const string GroupCode = "G";
	internal const string ModeCode = "M";
	internal const string FlagCode = "F";
	internal const string AltCode = "A";
	internal const string NameCode = "N";
	internal const string DateCode = "D";

	/// <summary>
	/// The array reference is readonly but its elements are not; both entries are resolved from
	/// ResourceStrings once, when the type is first initialised.
	/// </summary>
	internal static readonly string[] CodeNames = new string[] {
		ResourceStrings.GetString(76700),
		ResourceStrings.GetString(76702)};

	internal const string PrefixCode = "P";
	internal const string DeptCode = "D";
	internal const string SuffixCode = "S";
	internal const string VersionCode = "V";
	internal const string OwnerCode = "O";
	internal const string AccountCode = "A";

	/// <summary>
	/// Unlike CodeNames this field is not readonly, so the whole array can be replaced; its 13
	/// names are resolved once at type initialisation.
	/// </summary>
	internal static string[] FieldNames = new string[] {
		ResourceStrings.GetString(76696),
		ResourceStrings.GetString(76727),
		ResourceStrings.GetString(76778),
		ResourceStrings.GetString(76797),
		ResourceStrings.GetString(76786),
		ResourceStrings.GetString(76544),
		ResourceStrings.GetString(76571),
		ResourceStrings.GetString(76582),
		ResourceStrings.GetString(75635),
		ResourceStrings.GetString(75397),
		ResourceStrings.GetString(75416),
		ResourceStrings.GetString(75437),
		ResourceStrings.GetString(75425)};

	/// <summary>
	/// Assigns every field so the out struct is definitely assigned, giving LoadPerson and callers
	/// a full default record. RecordId -1 marks a record not yet stored, which SavePerson checks
	/// before allocating a new id.
	/// </summary>
	internal static void InitializeRecord(out PersonRecord record)
	{
		// The nested options record is reset first, through its own out-parameter helper.
		ResetOptions(out record.DOStatus);
		record.RecordId = -1;
		// The default SequenceNumber is the current tenant id, the same value SavePerson writes
		// into slot 1.
		record.SequenceNumber = GetTenantId();
		record.ReferenceNumber = "";
		record.LastName = "";
		record.FirstName = "";
		record.MiddleName = "";
		record.Suffix = "";
		record.Address1 = "";
		record.Address2 = "";
		record.City = "";
		record.State = "";
		record.PostalCode = "";
		record.Phone = "";
		record.Fax = "";
		record.Email = "";
		// BirthDate defaults to a resource value rather than "", and SavePerson and UpdatePerson
		// insert it into the SQL without QuoteOrNull.
		record.BirthDate = ResourceStrings.GetString(72995);
		record.Gender = "";
		record.Nationality = "";
		record.Occupation = "";
		record.Employer = "";
		record.Comments = "";
		record.Notes = "";
		record.Remarks = "";
		record.Title = "";
		record.Department = "";
		record.Division = "";
		record.Region = "";
		record.Territory = "";
		record.Country = "";
		record.Zone = "";
		record.Group = "";
		record.Category = "";
		record.Tag = "";
		// Priority, Flags and Level default to -1. On save, Priority goes through
		// NullableIntToString while Flags and Level are formatted as raw integers.
		record.Priority = -1;
		record.Source = "";
		record.Channel = "";
		record.Method = "";
		record.Reason = "";
		// Kind also defaults to a resource value and is inserted into the SQL unquoted by both
		// write methods.
		record.Kind = ResourceStrings.GetString(72962);
		record.Label = "";
		record.Code = "";
		record.Flags = -1;
		record.Level = -1;
		// The audit sub-record (created/changed stamps and row version) is reset through its own
		// helper.
		ResetRecord(out record.RecordAuditInfo);
	}

	/// <summary>
	/// Returns the defaults from InitializeRecord when no row matches, so a RecordId of -1 in the
	/// result means "not found". Region and Territory are not read here and keep their defaults.
	/// </summary>
	internal static PersonRecord LoadPerson(int personId)
	{
		DbConnection connection = ConnectionFactory.CreateDefaultConnection();
		// The reader is opened before the try block, so a failure in BuildSelectById or
		// ExecuteReader propagates without reaching the cleanup below.
		DbDataReader reader = ExecuteReader(BuildSelectById(ResourceStrings.GetString(72857), personId), connection, null, true);
		PersonRecord record;
		// Defaults are set before reading so that every field has a value even when Read returns
		// false.
		InitializeRecord(out record);
		try
		{
			// Only the first row is used; any further rows are ignored.
			if (reader.Read())
			{
				// Integer columns go through GetInt32Value, while text columns use the indexer
				// plus ToString, which turns a DBNull into "".
				record.RecordId = GetInt32Value(reader, ResourceStrings.GetString(72870));
				record.SequenceNumber = GetInt32Value(reader, ResourceStrings.GetString(69491));
				record.ReferenceNumber = reader[ResourceStrings.GetString(69252)].ToString();
				record.LastName = reader[ResourceStrings.GetString(72891)].ToString();
				record.FirstName = reader[ResourceStrings.GetString(72904)].ToString();
				record.MiddleName = reader[ResourceStrings.GetString(72726)].ToString();
				record.Suffix = reader[ResourceStrings.GetString(72799)].ToString();
				record.Address1 = reader[ResourceStrings.GetString(68829)].ToString();
				record.Address2 = reader[ResourceStrings.GetString(68847)].ToString();
				record.City = reader[ResourceStrings.GetString(72919)].ToString();
				record.State = reader[ResourceStrings.GetString(72959)].ToString();
				record.PostalCode = reader[ResourceStrings.GetString(69124)].ToString();
				record.Phone = reader[ResourceStrings.GetString(69136)].ToString();
				record.Fax = reader[ResourceStrings.GetString(69322)].ToString();
				record.Email = reader[ResourceStrings.GetString(69356)].ToString();
				record.BirthDate = reader[ResourceStrings.GetString(68770)].ToString();
				record.Gender = reader[ResourceStrings.GetString(68804)].ToString();
				record.Nationality = reader[ResourceStrings.GetString(73672)].ToString();
				record.Occupation = reader[ResourceStrings.GetString(73686)].ToString();
				record.Employer = reader[ResourceStrings.GetString(70643)].ToString();
				record.Comments = reader[ResourceStrings.GetString(70444)].ToString();
				record.Notes = reader[ResourceStrings.GetString(68998)].ToString();
				record.Remarks = reader[ResourceStrings.GetString(69019)].ToString();
				record.Title = reader[ResourceStrings.GetString(72806)].ToString();
				record.Department = reader[ResourceStrings.GetString(73623)].ToString();
				record.Division = reader[ResourceStrings.GetString(73555)].ToString();
				record.Country = reader[ResourceStrings.GetString(73588)].ToString();
				record.Zone = reader[ResourceStrings.GetString(73430)].ToString();
				record.Group = reader[ResourceStrings.GetString(73468)].ToString();
				record.Category = reader[ResourceStrings.GetString(71253)].ToString();
				record.Tag = reader[ResourceStrings.GetString(71286)].ToString();
				record.Priority = GetInt32Value(reader, ResourceStrings.GetString(70065));
				record.Source = reader[ResourceStrings.GetString(69691)].ToString();
				record.Channel = reader[ResourceStrings.GetString(69740)].ToString();
				record.Method = reader[ResourceStrings.GetString(70534)].ToString();
				record.Reason = reader[ResourceStrings.GetString(69368)].ToString();
				record.Kind = reader[ResourceStrings.GetString(69135)].ToString();
				record.Label = reader[ResourceStrings.GetString(71650)].ToString();
				record.Code = reader[ResourceStrings.GetString(71261)].ToString();
				record.Flags = GetInt32Value(reader, ResourceStrings.GetString(69288));
				record.Level = GetInt32Value(reader, ResourceStrings.GetString(69303));
				// Audit timestamps and the row version are 64-bit, so they use GetInt64Value.
				record.RecordAuditInfo.CreatedAt = GetInt64Value(reader, ResourceStrings.GetString(69277));
				record.RecordAuditInfo.CreatedBy = reader[ResourceStrings.GetString(69270)].ToString();
				record.RecordAuditInfo.ChangedAt = GetInt64Value(reader, ResourceStrings.GetString(72715));
				record.RecordAuditInfo.ChangedBy = reader[ResourceStrings.GetString(72732)].ToString();
				record.RecordAuditInfo.RowVersion = GetInt64Value(reader, ResourceStrings.GetString(69152));
			}
		}
		finally
		{
			// Closes both the reader and the connection even when a column lookup throws.
			CloseReaderAndConnection(connection, reader);
		}
		return record;
	}

	/// <summary>
	/// Inserts the record and returns its id when exactly one row is affected, otherwise -1.
	/// Because PersonRecord is a struct, the trimmed values and any newly allocated id exist only
	/// in this copy, so callers must use the return value.
	/// </summary>
	internal static int SavePerson(PersonRecord record)
	{
		record = TrimFields(record);
		if (record.RecordId == -1)
		{
			// A RecordId of -1 (the InitializeRecord default) gets a fresh id from a named counter
			// before the insert. Any other id is written as given.
			record.RecordId = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(67956), "");
		}
		// The insert template is two resource fragments joined by a newline; its {0} to {43}
		// placeholders take the slots below by position.
		string sqlFormat = string.Concat(ResourceStrings.GetString(68365), Environment.NewLine, ResourceStrings.GetString(67216));
		// Slot order must match the template exactly. Slot n here holds the same field as slot n-2
		// in UpdatePerson, for example LastName at 3 here and at 1 there.
		object[] values = new object[44];
		values[0] = record.RecordId;
		values[1] = GetTenantId();
		// The literal @PersNo is formatted into the SQL text, and CreateParameter("PersNo", ...)
		// in the ExecuteNonQuery call binds its value. @UserGroup in slot 28 works the same way.
		values[2] = "@PersNo";
		// Most text fields go through QuoteOrNull. BirthDate, Source, Channel and Kind (slots 15,
		// 32, 33, 36) are formatted without it.
		values[3] = QuoteOrNull(record.LastName);
		values[4] = QuoteOrNull(record.FirstName);
		values[5] = QuoteOrNull(record.MiddleName);
		values[6] = QuoteOrNull(record.Suffix);
		values[7] = QuoteOrNull(record.Address1);
		values[8] = QuoteOrNull(record.Address2);
		values[9] = QuoteOrNull(record.City);
		values[10] = QuoteOrNull(record.State);
		values[11] = QuoteOrNull(record.PostalCode);
		values[12] = QuoteOrNull(record.Phone);
		values[13] = QuoteOrNull(record.Fax);
		values[14] = QuoteOrNull(record.Email);
		values[15] = record.BirthDate;
		values[16] = QuoteOrNull(record.Gender);
		values[17] = QuoteOrNull(record.Nationality);
		values[18] = QuoteOrNull(record.Occupation);
		values[19] = QuoteOrNull(record.Employer);
		values[20] = QuoteOrNull(record.Comments);
		values[21] = QuoteOrNull(record.Notes);
		values[22] = QuoteOrNull(record.Remarks);
		values[23] = QuoteOrNull(record.Title);
		values[24] = QuoteOrNull(record.Department);
		values[25] = QuoteOrNull(record.Division);
		values[26] = QuoteOrNull(record.Country);
		values[27] = QuoteOrNull(record.Zone);
		values[28] = "@UserGroup";
		values[29] = QuoteOrNull(record.Category);
		values[30] = QuoteOrNull(record.Tag);
		values[31] = NullableIntToString(record.Priority);
		values[32] = record.Source;
		values[33] = record.Channel;
		values[34] = QuoteOrNull(record.Method);
		values[35] = QuoteOrNull(record.Reason);
		values[36] = record.Kind;
		values[37] = QuoteOrNull(record.Label);
		values[38] = QuoteOrNull(record.Code);
		// The change time is taken at call time as Unix seconds, not from the record's audit info.
		values[39] = UnixTime.UnixSecondsNow();
		values[40] = GetNullText();
		values[41] = record.RecordAuditInfo.RowVersion;
		values[42] = record.Flags;
		values[43] = record.Level;
		// A result of exactly 1 counts as success; 0 or more than one affected row returns -1 even
		// though the id was already allocated.
		if (ExecuteNonQuery(string.Format(sqlFormat, values), null, null, CreateParameter("PersNo", record.ReferenceNumber), CreateParameter("UserGroup", record.Group)) == 1)
		{
			return record.RecordId;
		}
		return -1;
	}

	/// <summary>
	/// Trims each listed text field and then passes it to TruncateString with a per-field limit,
	/// some literal and some from IntConstants.Value. Every listed field must be non-null because
	/// Trim is called on it; records from InitializeRecord or LoadPerson meet this. Group and
	/// ReferenceNumber are not touched. Trimming happens first, so " Ann " becomes "Ann" before its
	/// length is checked against 20.
	/// </summary>
	internal static PersonRecord TrimFields(PersonRecord record)
	{
		record.LastName = TruncateString(record.LastName.Trim(), 20);
		record.FirstName = TruncateString(record.FirstName.Trim(), 20);
		record.MiddleName = TruncateString(record.MiddleName.Trim(), 30);
		record.Suffix = TruncateString(record.Suffix.Trim(), 30);
		record.Address1 = TruncateString(record.Address1.Trim(), IntConstants.Value(8));
		record.Address2 = TruncateString(record.Address2.Trim(), IntConstants.Value(8));
		record.City = TruncateString(record.City.Trim(), 1);
		record.State = TruncateString(record.State.Trim(), 30);
		record.PostalCode = TruncateString(record.PostalCode.Trim(), 30);
		record.Phone = TruncateString(record.Phone.Trim(), IntConstants.Value(8));
		record.Fax = TruncateString(record.Fax.Trim(), IntConstants.Value(8));
		record.Email = TruncateString(record.Email.Trim(), 20);
		record.BirthDate = TruncateString(record.BirthDate.Trim(), 1);
		record.Gender = TruncateString(record.Gender.Trim(), 1);
		record.Nationality = TruncateString(record.Nationality.Trim(), 30);
		record.Occupation = TruncateString(record.Occupation.Trim(), 30);
		record.Employer = TruncateString(record.Employer.Trim(), 20);
		record.Comments = TruncateString(record.Comments.Trim(), 20);
		record.Notes = TruncateString(record.Notes.Trim(), 20);
		record.Remarks = TruncateString(record.Remarks.Trim(), 30);
		record.Title = TruncateString(record.Title.Trim(), 30);
		record.Department = TruncateString(record.Department.Trim(), 30);
		record.Division = TruncateString(record.Division.Trim(), IntConstants.Value(8));
		record.Region = TruncateString(record.Region.Trim(), 5);
		record.Territory = TruncateString(record.Territory.Trim(), 10);
		record.Country = TruncateString(record.Country.Trim(), IntConstants.Value(8));
		record.Zone = TruncateString(record.Zone.Trim(), IntConstants.Value(8));
		record.Category = TruncateString(record.Category.Trim(), 20);
		record.Tag = TruncateString(record.Tag.Trim(), IntConstants.Value(8));
		record.Source = TruncateString(record.Source.Trim(), 20);
		record.Channel = TruncateString(record.Channel.Trim(), 1);
		record.Method = TruncateString(record.Method.Trim(), 1);
		record.Reason = TruncateString(record.Reason.Trim(), IntConstants.Value(6));
		record.Kind = TruncateString(record.Kind.Trim(), 1);
		record.Label = TruncateString(record.Label.Trim(), IntConstants.Value(6));
		record.Code = TruncateString(record.Code.Trim(), IntConstants.Value(6));
		return record;
	}

	/// <summary>
	/// Updates the row with the record's RecordId inside the current tenant. It returns true for
	/// any non-negative affected count, so an update that matches no row still returns true.
	/// </summary>
	internal static bool UpdatePerson(PersonRecord record)
	{
		record = TrimFields(record);
		string sqlFormat = ResourceStrings.GetString(65720);
		// The 43 slots follow SavePerson's order without its leading id and tenant slots, and
		// RecordId moves to the last slot (42).
		object[] values = new object[43];
		values[0] = "@PersNo";
		values[1] = QuoteOrNull(record.LastName);
		values[2] = QuoteOrNull(record.FirstName);
		values[3] = QuoteOrNull(record.MiddleName);
		values[4] = QuoteOrNull(record.Suffix);
		values[5] = QuoteOrNull(record.Address1);
		values[6] = QuoteOrNull(record.Address2);
		values[7] = QuoteOrNull(record.City);
		values[8] = QuoteOrNull(record.State);
		values[9] = QuoteOrNull(record.PostalCode);
		values[10] = QuoteOrNull(record.Phone);
		values[11] = QuoteOrNull(record.Fax);
		values[12] = QuoteOrNull(record.Email);
		values[13] = record.BirthDate;
		values[14] = QuoteOrNull(record.Gender);
		values[15] = QuoteOrNull(record.Nationality);
		values[16] = QuoteOrNull(record.Occupation);
		values[17] = QuoteOrNull(record.Employer);
		values[18] = QuoteOrNull(record.Comments);
		values[19] = QuoteOrNull(record.Notes);
		values[20] = QuoteOrNull(record.Remarks);
		values[21] = QuoteOrNull(record.Title);
		values[22] = QuoteOrNull(record.Department);
		values[23] = QuoteOrNull(record.Division);
		values[24] = QuoteOrNull(record.Country);
		values[25] = QuoteOrNull(record.Zone);
		values[26] = "@UserGroup";
		values[27] = QuoteOrNull(record.Category);
		values[28] = QuoteOrNull(record.Tag);
		values[29] = NullableIntToString(record.Priority);
		values[30] = record.Source;
		values[31] = record.Channel;
		values[32] = QuoteOrNull(record.Method);
		values[33] = QuoteOrNull(record.Reason);
		values[34] = record.Kind;
		values[35] = QuoteOrNull(record.Label);
		values[36] = QuoteOrNull(record.Code);
		values[37] = UnixTime.UnixSecondsNow();
		values[38] = GetNullText();
		values[39] = record.RecordAuditInfo.RowVersion;
		values[40] = record.Flags;
		values[41] = record.Level;
		values[42] = record.RecordId;
		// The tenant filter is appended after formatting, so it must not contain format
		// placeholders itself.
		return ExecuteNonQuery(string.Format(sqlFormat, values) + BuildTenantFilter(""), null, null, CreateParameter("PersNo", record.ReferenceNumber), CreateParameter("UserGroup", record.Group)) >= 0;
	}

	/// <summary>
	/// Runs up to two lookups and returns the first id found, or -1. With a non-blank email, the
	/// email-only query runs first and returns on a hit. Otherwise a query on last name, plus first
	/// name and email when they are non-blank, runs. excludedId is used only when mode is 3.
	/// </summary>
	internal static int FindIdByEmailOrName(int mode, int excludedId, string firstName, string lastName, string email)
	{
		int result = -1;
		string sql = "";
		if (!string.IsNullOrWhiteSpace(email))
		{
			// The email is passed through TrimAndEscapeQuotes before being concatenated into the
			// SQL.
			sql = ResourceStrings.GetString(81079) + TrimAndEscapeQuotes(email) + ResourceStrings.GetString(80922);
			if (mode == 3)
			{
				// In mode 3 the row with excludedId is filtered out, for example when checking a
				// record against other rows.
				sql += string.Format(ResourceStrings.GetString(81619), excludedId);
			}
			sql += BuildTenantFilter("");
			result = ExecuteScalarIntOrDefault(sql, null, null, -1);
			if (result != -1)
			{
				return result;
			}
		}
		// The last name is always part of the second query, even when it is blank.
		sql = ResourceStrings.GetString(81420) + TrimAndEscapeQuotes(lastName) + ResourceStrings.GetString(80922);
		if (!string.IsNullOrWhiteSpace(firstName))
		{
			sql = sql + ResourceStrings.GetString(77213) + TrimAndEscapeQuotes(firstName) + ResourceStrings.GetString(80922);
		}
		if (!string.IsNullOrWhiteSpace(email))
		{
			sql = sql + ResourceStrings.GetString(77245) + TrimAndEscapeQuotes(email) + ResourceStrings.GetString(80922);
		}
		if (mode == 3)
		{
			sql += string.Format(ResourceStrings.GetString(81619), excludedId);
		}
		sql += BuildTenantFilter("");
		// ExecuteScalarIntOrDefault yields -1 when the query returns nothing.
		result = ExecuteScalarIntOrDefault(sql, null, null, -1);
		return result;
	}

	/// <summary>
	/// A null id returns "" without touching the database; otherwise the id is formatted into the
	/// SQL text.
	/// </summary>
	internal static string LoadEmail(int? id)
	{
		if (!id.HasValue)
		{
			return "";
		}
		return ExecuteScalarString(ResourceStrings.GetString(76997) + string.Format(ResourceStrings.GetString(76812), id), null, null);
	}

	/// <summary>
	/// Only the solver list can be narrowed to a solver group. Convert.ToChar requires the resource
	/// string to be exactly one character long.
	/// </summary>
	public static List<string> ListSolverEmails(int categoryId, int? solverGroupId)
	{
		return ListEmailsByKind(categoryId, Convert.ToChar(ResourceStrings.GetString(76877)), solverGroupId);
	}

	/// <summary>
	/// Same query path as the solver list, with a different kind character and no group filter.
	/// </summary>
	public static List<string> ListManagerEmails(int categoryId)
	{
		return ListEmailsByKind(categoryId, Convert.ToChar(ResourceStrings.GetString(76872)), null);
	}

	/// <summary>
	/// Same query path again, with the user kind character and no group filter.
	/// </summary>
	public static List<string> ListUserEmails(int categoryId)
	{
		return ListEmailsByKind(categoryId, Convert.ToChar(ResourceStrings.GetString(76880)), null);
	}

	/// <summary>
	/// Picks a role code from the kind character: two kind values share one code, a third maps to
	/// another, and any other kind leaves the code as "". The code, category id and kind are then
	/// concatenated into one query.
	/// </summary>
	private static List<string> ListEmailsByKind(int categoryId, char kind, int? solverGroupId = null)
	{
		string roleCode = "";
		if (kind.ToString() == ResourceStrings.GetString(76882) || kind.ToString() == ResourceStrings.GetString(76908))
		{
			roleCode = ResourceStrings.GetString(76882);
		}
		else if (kind.ToString() == ResourceStrings.GetString(76910))
		{
			roleCode = ResourceStrings.GetString(76906);
		}
		string sql = string.Concat(new string[] {
			ResourceStrings.GetString(76900),
			roleCode,
			ResourceStrings.GetString(77600),
			string.Format(ResourceStrings.GetString(77629), categoryId),
			ResourceStrings.GetString(77678),
			kind.ToString(),
			ResourceStrings.GetString(77506)});
		// The solver-group filter is appended only when a group id is supplied.
		if (solverGroupId.HasValue)
		{
			sql += string.Format(ResourceStrings.GetString(77534), solverGroupId.Value);
		}
		List<string> emails = GetColumnValues(sql, ResourceStrings.GetString(77563));
		// Null and empty addresses are removed; whitespace-only values stay in the list.
		emails.RemoveAll(value => string.IsNullOrEmpty(value));
		return emails;
	}

	/// <summary>
	/// Joins two columns of the first matching row with a resource separator, and returns "" when
	/// no row matches.
	/// </summary>
	internal static string LoadDisplayName(int personId)
	{
		string sql = string.Format(ResourceStrings.GetString(77398), personId);
		string displayName = "";
		DbConnection connection = ConnectionFactory.CreateDefaultConnection();
		DbDataReader reader = ExecuteReader(sql, connection, null, true);
		try
		{
			if (reader.Read())
			{
				displayName = string.Concat(reader[ResourceStrings.GetString(76224)].ToString(), ResourceStrings.GetString(76681), reader[ResourceStrings.GetString(76683)].ToString());
			}
			// Returning inside try still runs the finally block, so the reader and connection are
			// closed on every path.
			return displayName;
		}
		finally
		{
			CloseReaderAndConnection(connection, reader);
		}
	}

	/// <summary>
	/// Mutable value type, so every method receives a copy. Changes made inside TrimFields,
	/// SavePerson or UpdatePerson are visible to the caller only through a return value.
	/// </summary>
	internal struct PersonRecord
	{
		internal DbHelper.OptionsRecord DOStatus;
		/// <summary>
		/// -1 means the record has no stored id yet, as set by InitializeRecord and checked by
		/// SavePerson.
		/// </summary>
		internal int RecordId;
		internal int SequenceNumber;
		internal string ReferenceNumber;
		internal string LastName;
		internal string FirstName;
		internal string MiddleName;
		internal string Suffix;
		internal string Address1;
		internal string Address2;
		internal string City;
		internal string State;
		internal string PostalCode;
		internal string Phone;
		internal string Fax;
		internal string Email;
		internal string BirthDate;
		internal string Gender;
		internal string Nationality;
		internal string Occupation;
		internal string Employer;
		internal string Comments;
		internal string Notes;
		internal string Remarks;
		internal string Title;
		internal string Department;
		internal string Division;
		internal string Region;
		internal string Territory;
		internal string Country;
		internal string Zone;
		internal string Group;
		internal string Category;
		internal string Tag;
		internal int Priority;
		internal string Source;
		internal string Channel;
		internal string Method;
		internal string Reason;
		internal string Kind;
		internal string Label;
		internal string Code;
		internal int Flags;
		internal int Level;
		/// <summary>
		/// Holds the created and changed stamps, the users who made them and the row version, as
		/// filled by LoadPerson. SavePerson and UpdatePerson send its RowVersion back.
		/// </summary>
		internal DbHelper.EmailRecord RecordAuditInfo;
	}
}
