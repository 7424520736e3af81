/*
 * Reads and writes request rows through ADO.NET, building SQL text from resource-string fragments.
 * QueryRecords turns reader rows into RequestRecord values, and FindById wraps it to fetch a
 * single id. Save and Update, with their transaction-taking variants, pass a record through
 * TrimFields before writing it. Five text fields are bound as named parameters and the other
 * values are spliced into the SQL text. Category-type helpers convert between small integers and
 * names, and the lookup and count helpers each run scalar queries. Records are structs, so any
 * method that changes one works on a copy and returns the result rather than altering the caller's
 * value.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

/// <summary>
/// Every member is static and the class holds no instance state; the only shared state is the
/// static fields below.
/// </summary>
internal sealed class RequestCategoryStore : DbHelper
{
    internal const string TableName = "THDRequestCategory";
    /// <summary>
    /// A mutable static that starts true; any code in the assembly can reassign it.
    /// </summary>
    internal static bool IsInitialized = true;

    internal const string CategoryNone = "None";
    internal const string CategoryHardware = "Hardware";
    internal const string CategorySoftware = "Software";

    /// <summary>
    /// Status codes here are one-character literals, while the StatusCodes list below is filled
    /// from resource strings instead.
    /// </summary>
    internal const string StatusCodeNew = "N";
    internal const string StatusCodeOpen = "O";
    internal const string StatusCodeActive = "A";

    /// <summary>
    /// Built once at type initialization. The reference is readonly but the list contents are not,
    /// so code in the assembly can still add or remove entries. GetStatusPairs walks it in this
    /// order.
    /// </summary>
    internal static readonly List<string> StatusCodes = new List<string>()
    {
        ResourceStrings.GetString(76414), ResourceStrings.GetString(76403), ResourceStrings.GetString(75149)
    };

    internal const string UnspecPriorityResolutionTime = "UnspecPriorityResolutionTime";
    internal const string VeryLowPriorityResolutionTime = "VeryLowPriorityResolutionTime";
    internal const string LowPriorityResolutionTime = "LowPriorityResolutionTime";
    internal const string NormalPriorityResolutionTime = "NormalPriorityResolutionTime";
    internal const string HighPriorityResolutionTime = "HighPriorityResolutionTime";
    internal const string VeryHighPriorityResolutionTime = "VeryHighPriorityResolutionTime";
    internal const string CriticalPriorityResolutionTime = "CriticalPriorityResolutionTime";
    /// <summary>
    /// Seven entries loaded from resource strings at type initialization. The count matches the
    /// seven priority constants above, but nothing in this class maps one onto the other.
    /// </summary>
    internal static readonly List<string> ResolutionTimeColumns = new List<string>()
    {
        ResourceStrings.GetString(75151), ResourceStrings.GetString(75154), ResourceStrings.GetString(75184), ResourceStrings.GetString(75226), ResourceStrings.GetString(75257), ResourceStrings.GetString(75010), ResourceStrings.GetString(75043)
    };

    /// <summary>
    /// struct
    /// </summary>
    internal struct RequestRecord
    {
        /// <summary>
        /// A value of zero or less makes SaveInTransaction allocate a fresh id. FindById sets this
        /// to -1 when no row matches.
        /// </summary>
        internal int RequestId;
        internal int ParentId;
        internal int Priority;
        internal string Summary;
        internal string Description;
        internal string Requester;
        internal string Owner;
        internal string Assignee;
        internal string Location;
        internal string Department;
        internal string Contact;
        internal string Email;
        /// <summary>
        /// Nullable ints keep a database NULL distinct from zero. They are read with
        /// GetValueOrNull&lt;int?&gt; and written into SQL through NullableIntToString.
        /// </summary>
        internal System.Nullable<int> OpenedByUserId;
        internal System.Nullable<int> ClosedByUserId;
        internal string Notes;
        internal System.Nullable<int> Severity;
        internal string Category;
        internal string SubCategory;
        internal string Status;
        internal System.Nullable<int> ResponseMinutes;
        internal System.Nullable<int> ResolveMinutes;
        internal System.Nullable<int> ElapsedMinutes;
        internal System.Nullable<int> PauseMinutes;
        internal System.Nullable<int> ReopenCount;
        internal System.Nullable<int> EscalationLevel;
        internal System.Nullable<int> ReminderCount;
        /// <summary>
        /// QueryRecords reads this, but Save and Update do not write it back; they format the
        /// current Unix seconds into the SQL instead.
        /// </summary>
        internal long CreatedTicks;
        internal string ReportedBy;
        internal long UpdatedTicks;
        internal string Comment;
        /// <summary>
        /// Passed to FormatNullableDouble when saving, so the long is converted to double before it
        /// is formatted.
        /// </summary>
        internal long ElapsedSeconds;
    }

    /// <summary>
    /// struct
    /// </summary>
    internal struct CategoryInfo
    {
        internal int Code;
        internal string Title;
        internal string Summary;
        internal string Reference;
        internal string Remarks;
        internal System.Nullable<int> DisplayOrder;
    }

    internal static RequestRecord NewRecord(bool initialize = false)
    {
        // FillStructFields builds the base value according to the initialize flag. Category is
        // then overwritten with a resource string whether or not the flag is set.
        var temp = FillStructFields<RequestRecord>(initialize);
        temp.Category = ResourceStrings.GetString(90728);
        return temp;
    }

    internal static RequestRecord FindById(int id)
    {
        // The int id is appended as decimal text to the filter fragments. Only the first returned
        // row is used, even if several match.
        List<RequestRecord> ls = QueryRecords(AppendSuffix(ResourceStrings.GetString(90730)) + ResourceStrings.GetString(73098) + id.ToString());
        if (ls.Count > 0)
        {
            return ls[0];
        }
        else
        {
            // Not-found sentinel: RequestId -1 with every other field at its default (null
            // strings, zero numbers). A struct cannot be null, so callers must test RequestId.
            return new RequestRecord()
            {
                RequestId = -1
            };
        }
    }

    internal static List<RequestRecord> QueryRecords(string MyWhere)
    {
        // The connection is created and owned by this method and is closed in the finally block
        // below.
        DbConnection myDB = ConnectionFactory.CreateDefaultConnection();
        // Starts as null so the finally block still has a value to pass if ExecuteReader throws
        // before assigning it.
        DbDataReader myDr = null;
        List<RequestRecord> myBackValue = new List<RequestRecord>();
        try
        {
            // The where text goes to BuildQuery and is also wrapped in two more fragments, but
            // only when it has non-whitespace content. Null, empty or blank input yields the
            // unfiltered query.
            string MySql = BuildQuery(ResourceStrings.GetString(73092), MyWhere);
            if (String.IsNullOrWhiteSpace(MyWhere) == false)
            {
                MySql = MySql + ResourceStrings.GetString(73105) + MyWhere + ResourceStrings.GetString(73135);
            }

            myDr = ExecuteReader(MySql, myDB, null, true);
            while (myDr.Read())
            {
                // Each row gets a fresh struct. Numeric columns go through GetValueOrNull, while
                // text columns use ToString on the reader value, so a database NULL becomes an
                // empty string because DBNull.ToString returns String.Empty.
                RequestRecord myValue = new RequestRecord();
                myValue.RequestId = GetValueOrNull<int>(myDr, ResourceStrings.GetString(72702));
                myValue.ParentId = GetValueOrNull<int>(myDr, ResourceStrings.GetString(72452));
                myValue.Priority = GetValueOrNull<int>(myDr, ResourceStrings.GetString(72584));
                myValue.Summary = myDr[ResourceStrings.GetString(72603)].ToString();
                myValue.Description = myDr[ResourceStrings.GetString(72637)].ToString();
                myValue.Requester = myDr[ResourceStrings.GetString(72669)].ToString();
                myValue.Owner = myDr[ResourceStrings.GetString(71903)].ToString();
                myValue.Assignee = myDr[ResourceStrings.GetString(71909)].ToString();
                myValue.Location = myDr[ResourceStrings.GetString(71687)].ToString();
                myValue.Department = myDr[ResourceStrings.GetString(71703)].ToString();
                myValue.Contact = myDr[ResourceStrings.GetString(72509)].ToString();
                myValue.Email = myDr[ResourceStrings.GetString(72527)].ToString();
                myValue.OpenedByUserId = GetValueOrNull<System.Nullable<int>>(myDr, ResourceStrings.GetString(73162));
                myValue.ClosedByUserId = GetValueOrNull<System.Nullable<int>>(myDr, ResourceStrings.GetString(71850));
                myValue.Notes = myDr[ResourceStrings.GetString(71806)].ToString();
                myValue.Severity = GetValueOrNull<System.Nullable<int>>(myDr, ResourceStrings.GetString(71793));
                myValue.Category = myDr[ResourceStrings.GetString(72473)].ToString();
                myValue.SubCategory = myDr[ResourceStrings.GetString(72489)].ToString();
                myValue.Status = myDr[ResourceStrings.GetString(72592)].ToString();
                myValue.ResponseMinutes = GetValueOrNull<System.Nullable<int>>(myDr, ResourceStrings.GetString(72616));
                myValue.ResolveMinutes = GetValueOrNull<System.Nullable<int>>(myDr, ResourceStrings.GetString(71860));
                myValue.ElapsedMinutes = GetValueOrNull<System.Nullable<int>>(myDr, ResourceStrings.GetString(71880));
                myValue.PauseMinutes = GetValueOrNull<System.Nullable<int>>(myDr, ResourceStrings.GetString(71758));
                myValue.ReopenCount = GetValueOrNull<System.Nullable<int>>(myDr, ResourceStrings.GetString(71763));
                myValue.EscalationLevel = GetValueOrNull<System.Nullable<int>>(myDr, ResourceStrings.GetString(73129));
                myValue.ReminderCount = GetValueOrNull<System.Nullable<int>>(myDr, ResourceStrings.GetString(73148));
                myValue.CreatedTicks = GetValueOrNull<long>(myDr, ResourceStrings.GetString(71928));
                myValue.ReportedBy = myDr[ResourceStrings.GetString(71693)].ToString();
                myValue.UpdatedTicks = GetValueOrNull<long>(myDr, ResourceStrings.GetString(71715));
                myValue.Comment = myDr[ResourceStrings.GetString(71732)].ToString();
                myValue.ElapsedSeconds = GetValueOrNull<long>(myDr, ResourceStrings.GetString(72325));
                myBackValue.Add(myValue);
            }
            // Returning inside try still runs the finally block, so the reader and connection are
            // closed before the list reaches the caller.
            return myBackValue;
        }
        finally
        {
            // Runs on success and on any exception thrown while building, executing or reading.
            CloseReaderAndConnection(myDB, myDr);
        }
    }

    internal static int Save(RequestRecord MyValue)
    {
        // Passes null for both the connection and the transaction; what ExecuteNonQuery does with
        // those is decided by that helper.
        return SaveInTransaction(MyValue, null, null);
    }

    internal static int SaveInTransaction(RequestRecord MyValue, DbConnection connection, DbTransaction transaction)
    {
        // Truncation happens first, so the shortened values are the ones that reach both the
        // inline SQL and the bound parameters.
        MyValue = TrimFields(MyValue);
        // Any id of zero or below, including the -1 sentinel from FindById, triggers allocation.
        // Example: a record with RequestId 0 gets, say, 42 from the counter, and 42 is written and
        // returned on success. MyValue is a copy, so the caller's struct still holds 0 and must
        // rely on the returned id.
        if (MyValue.RequestId <= 0)
        {
            // The counter call is given neither the connection nor the transaction passed to this
            // method.
            MyValue.RequestId = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(72302), "");
        }

        string MySql = "";
        MySql = MySql + ResourceStrings.GetString(71049);
        MySql = MySql + Environment.NewLine;
        MySql = MySql + ResourceStrings.GetString(71575);
        // The first formatted fragment carries the id, the tenant id and the priority as formatted
        // numbers.
        MySql = MySql + string.Format(ResourceStrings.GetString(71627), MyValue.RequestId, GetTenantId(), MyValue.Priority);
        MySql = MySql + ResourceStrings.GetString(71233);
        // Summary, Requester, Owner, Assignee and Category are written as placeholders and bound
        // at the ExecuteNonQuery call. Each placeholder must match its CreateParameter name with
        // the @ prefix added.
        MySql = MySql + "@Summary";
        MySql = MySql + ResourceStrings.GetString(70023);
        // The other text fields are inlined through QuoteOrNull and the nullable ints through
        // NullableIntToString, so the SQL text itself changes with the data.
        MySql = MySql + QuoteOrNull(MyValue.Description);
        MySql = MySql + ResourceStrings.GetString(70045);
        MySql = MySql + "@Requester";
        MySql = MySql + ResourceStrings.GetString(70041);
        MySql = MySql + "@Owner";
        MySql = MySql + ResourceStrings.GetString(70079);
        MySql = MySql + "@Assignee";
        MySql = MySql + ResourceStrings.GetString(70023);
        MySql = MySql + QuoteOrNull(MyValue.Location);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + QuoteOrNull(MyValue.Department);
        MySql = MySql + ResourceStrings.GetString(70080);
        MySql = MySql + QuoteOrNull(MyValue.Contact);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + QuoteOrNull(MyValue.Email);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + NullableIntToString(MyValue.OpenedByUserId);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + NullableIntToString(MyValue.ClosedByUserId);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + NullableIntToString(MyValue.Severity);
        MySql = MySql + ResourceStrings.GetString(70080);
        MySql = MySql + QuoteOrNull(MyValue.Notes);
        MySql = MySql + ResourceStrings.GetString(70142);
        MySql = MySql + "@Category";
        MySql = MySql + ResourceStrings.GetString(70132);
        MySql = MySql + QuoteOrNull(MyValue.SubCategory);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + QuoteOrNull(MyValue.Status);
        MySql = MySql + ResourceStrings.GetString(70068);
        // One fragment takes the current Unix seconds, the text from GetNullText and
        // ElapsedSeconds, in that argument order.
        MySql = MySql + string.Format(ResourceStrings.GetString(69890), UnixTime.UnixSecondsNow(), GetNullText(), FormatNullableDouble(MyValue.ElapsedSeconds));
        MySql = MySql + ResourceStrings.GetString(69990);
        MySql = MySql + NullableIntToString(MyValue.ResponseMinutes);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + NullableIntToString(MyValue.ResolveMinutes);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + NullableIntToString(MyValue.ElapsedMinutes);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + NullableIntToString(MyValue.PauseMinutes);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + NullableIntToString(MyValue.ReopenCount);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + NullableIntToString(MyValue.EscalationLevel);
        MySql = MySql + ResourceStrings.GetString(70068);
        MySql = MySql + NullableIntToString(MyValue.ReminderCount);
        MySql = MySql + ResourceStrings.GetString(69884);
        // Success requires exactly one affected row. Zero or several rows return -1, even though a
        // new id has already used up a counter value.
        if (ExecuteNonQuery(MySql, connection, transaction, CreateParameter("Summary", MyValue.Summary), CreateParameter("Requester", MyValue.Requester), CreateParameter("Owner", MyValue.Owner), CreateParameter("Assignee", MyValue.Assignee), CreateParameter("Category", MyValue.Category)) == 1)
        {
            return MyValue.RequestId;
        }

        return -1;
    }

    internal static bool Update(RequestRecord MyValue)
    {
        // Passes null for both the connection and the transaction, like Save.
        return UpdateInTransaction(MyValue, null, null);
    }

    internal static bool UpdateInTransaction(RequestRecord MyValue, DbConnection connection, DbTransaction transaction)
    {
        // The record is trimmed the same way as on insert, so an update can never store longer
        // text than Save would.
        MyValue = TrimFields(MyValue);
        string MySql = "";
        MySql = MySql + ResourceStrings.GetString(69880);
        // The same columns as the insert are set here in a different order. Each value must stay
        // paired with the fragment that precedes it.
        MySql = MySql + string.Format(ResourceStrings.GetString(70583), MyValue.Priority);
        MySql = MySql + ResourceStrings.GetString(70616);
        MySql = MySql + "@Summary";
        MySql = MySql + ResourceStrings.GetString(70639);
        MySql = MySql + QuoteOrNull(MyValue.Description);
        MySql = MySql + ResourceStrings.GetString(70410);
        MySql = MySql + "@Requester";
        MySql = MySql + ResourceStrings.GetString(70432);
        MySql = MySql + QuoteOrNull(MyValue.Contact);
        MySql = MySql + ResourceStrings.GetString(70472);
        MySql = MySql + QuoteOrNull(MyValue.Email);
        MySql = MySql + ResourceStrings.GetString(70524);
        MySql = MySql + NullableIntToString(MyValue.OpenedByUserId);
        MySql = MySql + ResourceStrings.GetString(70317);
        MySql = MySql + NullableIntToString(MyValue.ClosedByUserId);
        MySql = MySql + ResourceStrings.GetString(70330);
        MySql = MySql + NullableIntToString(MyValue.Severity);
        MySql = MySql + ResourceStrings.GetString(70344);
        MySql = MySql + "@Owner";
        MySql = MySql + ResourceStrings.GetString(70395);
        MySql = MySql + "@Assignee";
        MySql = MySql + ResourceStrings.GetString(70197);
        MySql = MySql + QuoteOrNull(MyValue.Location);
        MySql = MySql + ResourceStrings.GetString(70237);
        MySql = MySql + QuoteOrNull(MyValue.Department);
        MySql = MySql + ResourceStrings.GetString(70244);
        MySql = MySql + QuoteOrNull(MyValue.Notes);
        MySql = MySql + ResourceStrings.GetString(70257);
        MySql = MySql + "@Category";
        MySql = MySql + ResourceStrings.GetString(68495);
        MySql = MySql + QuoteOrNull(MyValue.SubCategory);
        MySql = MySql + ResourceStrings.GetString(68505);
        MySql = MySql + QuoteOrNull(MyValue.Status);
        MySql = MySql + ResourceStrings.GetString(68524);
        // The current Unix seconds, GetNullText and ElapsedSeconds are formatted here exactly as
        // in the insert.
        MySql = MySql + string.Format(ResourceStrings.GetString(68521), UnixTime.UnixSecondsNow(), GetNullText(), FormatNullableDouble(MyValue.ElapsedSeconds));
        MySql = MySql + ResourceStrings.GetString(68562);
        MySql = MySql + NullableIntToString(MyValue.ResponseMinutes);
        MySql = MySql + ResourceStrings.GetString(68578);
        MySql = MySql + NullableIntToString(MyValue.ResolveMinutes);
        MySql = MySql + ResourceStrings.GetString(66789);
        MySql = MySql + NullableIntToString(MyValue.ElapsedMinutes);
        MySql = MySql + ResourceStrings.GetString(66031);
        MySql = MySql + NullableIntToString(MyValue.PauseMinutes);
        MySql = MySql + ResourceStrings.GetString(65807);
        MySql = MySql + NullableIntToString(MyValue.ReopenCount);
        MySql = MySql + ResourceStrings.GetString(65809);
        MySql = MySql + NullableIntToString(MyValue.EscalationLevel);
        MySql = MySql + ResourceStrings.GetString(65827);
        MySql = MySql + NullableIntToString(MyValue.ReminderCount);
        MySql = MySql + ResourceStrings.GetString(65860);
        // The last two fragments are formatted with the request id and then the tenant id. Unlike
        // Save, an id of zero or below is not replaced, so it is used exactly as given.
        MySql = MySql + string.Format(ResourceStrings.GetString(65862), MyValue.RequestId);
        MySql = MySql + string.Format(ResourceStrings.GetString(65891), GetTenantId());
        // Only a negative result counts as failure. A statement that changes no rows returns 0, so
        // an id with no matching row still makes Update return true.
        if (ExecuteNonQuery(MySql, connection, transaction, CreateParameter("Summary", MyValue.Summary), CreateParameter("Requester", MyValue.Requester), CreateParameter("Owner", MyValue.Owner), CreateParameter("Assignee", MyValue.Assignee), CreateParameter("Category", MyValue.Category)) < 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The parameter is a copy of the caller's struct, so callers must assign the returned value,
    /// as both save paths do. Each limit comes from IntConstants.Value; some calls pass false as a
    /// third argument and the rest use TruncateString's default. Non-string fields pass through
    /// unchanged.
    /// </summary>
    internal static RequestRecord TrimFields(RequestRecord MyValue)
    {
        MyValue.Summary = TruncateString(MyValue.Summary, IntConstants.Value(1), false);
        MyValue.Description = TruncateString(MyValue.Description, IntConstants.Value(8));
        MyValue.Requester = TruncateString(MyValue.Requester, IntConstants.Value(8), false);
        MyValue.Owner = TruncateString(MyValue.Owner, IntConstants.Value(1), false);
        MyValue.Assignee = TruncateString(MyValue.Assignee, IntConstants.Value(1), false);
        MyValue.Location = TruncateString(MyValue.Location, IntConstants.Value(52));
        MyValue.Department = TruncateString(MyValue.Department, IntConstants.Value(110));
        MyValue.Contact = TruncateString(MyValue.Contact, IntConstants.Value(1));
        MyValue.Email = TruncateString(MyValue.Email, IntConstants.Value(1));
        MyValue.Notes = TruncateString(MyValue.Notes, IntConstants.Value(8));
        MyValue.Category = TruncateString(MyValue.Category, IntConstants.Value(1), false);
        MyValue.SubCategory = TruncateString(MyValue.SubCategory, IntConstants.Value(6));
        MyValue.Status = TruncateString(MyValue.Status, IntConstants.Value(6));
        MyValue.ReportedBy = TruncateString(MyValue.ReportedBy, IntConstants.Value(8));
        MyValue.Comment = TruncateString(MyValue.Comment, IntConstants.Value(8));
        return MyValue;
    }

    internal static string GetCategoryTypeName(int categoryType)
    {
        // Maps 0 through 3 to resource-string names. Any other value, negatives included, returns
        // an empty string.
        switch (categoryType)
        {
            case 0:
                return ResourceStrings.GetString(65675);
            case 1:
                return ResourceStrings.GetString(65680);
            case 2:
                return ResourceStrings.GetString(65707);
            case 3:
                return ResourceStrings.GetString(65698);
            default:
                return "";
        }
    }

    /// <summary>
    /// Tests names in order with string ==, which is ordinal and case-sensitive. Null or unmatched
    /// names also return 0, so a 0 result does not prove the first name matched. These comparisons
    /// use different resource ids from GetCategoryTypeName, so the two methods are not shown to be
    /// inverses.
    /// </summary>
    internal static int ParseCategoryType(string categoryTypeName)
    {
        if (categoryTypeName == ResourceStrings.GetString(81085))
        {
            return 0;
        }
        if (categoryTypeName == ResourceStrings.GetString(79999))
        {
            return 1;
        }
        if (categoryTypeName == ResourceStrings.GetString(79990))
        {
            return 2;
        }
        if (categoryTypeName == ResourceStrings.GetString(80777))
        {
            return 3;
        }
        return 0;
    }

    internal static string GetDisplayText(string statusCode)
    {
        return "";
    }

    /// <summary>
    /// Builds one pair per StatusCodes entry, in list order. The key is the code and the value is
    /// whatever GetDisplayText returns for it.
    /// </summary>
    internal static List<KeyValuePair<string, string>> GetStatusPairs()
    {
        List<KeyValuePair<string, string>> myBackValue = new List<KeyValuePair<string, string>>();
        foreach (var data in StatusCodes)
        {
            myBackValue.Add(new KeyValuePair<string, string>(data, GetDisplayText(data)));
        }

        return myBackValue;
    }

    /// <summary>
    /// Returns a scalar count from ExecuteScalarInt. The tenant filter is always appended, but
    /// excludedId is used only when kind is 3. Example: kind 3 with excludedId 7 adds a fragment
    /// formatted with 7, while kind 1 with the same arguments ignores the 7.
    /// </summary>
    internal static int CountByNameAndCode(int kind, int excludedId, string name, string code)
    {
        string MySql = ResourceStrings.GetString(80818);
        // Only the empty string skips this filter. A null name is not equal to "" and still adds
        // it, and null concatenates as empty text.
        if (name != "")
        {
            MySql = MySql + ResourceStrings.GetString(78226) + name + ResourceStrings.GetString(78257);
        }
        // Same rule for code: "" skips the filter, and any other value, null included, is
        // formatted into the fragment.
        if (code != "")
        {
            MySql = MySql + string.Format(ResourceStrings.GetString(78258), code);
        }
        MySql = MySql + BuildTenantFilter("");
        if (kind == 3)
        {
            MySql = MySql + string.Format(ResourceStrings.GetString(78316), excludedId);
        }
        return ExecuteScalarInt(MySql, null);
    }

    internal static int FindIdByCode(string Code)
    {
        // The code is formatted straight into the SQL text, and ExecuteScalarInt converts the
        // first scalar result.
        return ExecuteScalarInt(string.Format(ResourceStrings.GetString(78200), Code), null);
    }

    internal static string GetNameById(int categoryId)
    {
        // The int id is formatted into the SQL text; the two null arguments are passed through to
        // ExecuteScalarString.
        return ExecuteScalarString(string.Format(ResourceStrings.GetString(77824), categoryId), null, null);
    }

    internal static List<KeyValuePair<int, string>> LoadLookupPairs()
    {
        // Loads the full key/value list first, then keeps an entry only if a per-key count query
        // returns exactly zero.
        List<KeyValuePair<int, string>> ls = ExecuteKeyValueList<int, string>(ResourceStrings.GetString(78573), ResourceStrings.GetString(76713), ResourceStrings.GetString(76591), null, null);
        List<KeyValuePair<int, string>> myBackValue = new List<KeyValuePair<int, string>>();
        foreach (var data in ls)
        {
            // One extra query per loaded entry, so n entries cost n + 1 round trips. Kept entries
            // stay in the order the first query returned them.
            if (ExecuteScalarInt(ResourceStrings.GetString(76592) + string.Format(ResourceStrings.GetString(76662), data.Key), null) == 0)
            {
                myBackValue.Add(new KeyValuePair<int, string>(data.Key, data.Value));
            }
        }

        return myBackValue;
    }

    public static System.Nullable<int> FindTimeToSolve(int categoryId)
    {
        // Passes default(int?), which is null, as the fallback value to TryExecuteScalarInt; the
        // category id is formatted into the SQL text.
        return TryExecuteScalarInt(ResourceStrings.GetString(76480) + string.Format(ResourceStrings.GetString(76342), categoryId), null, null, default(System.Nullable<int>));
    }
}
