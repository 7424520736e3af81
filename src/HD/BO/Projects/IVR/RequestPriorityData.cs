/*
 * Loads, stores and queries request priority rows, moving values between database columns and the
 * RequestPriorityRecord struct through static helpers inherited from DbHelper. GetById and GetList
 * each open their own default connection, map columns looked up by resource-string names into
 * records, and close reader and connection in a finally block. Records are written in one of two
 * ways. SaveWithTransaction and UpdateWithTransaction trim strings and assemble one SQL statement,
 * passing Owner and Code as named parameters. The Prepare methods instead build reusable commands
 * whose parameters AddColumnParameters declares and SetParameterValues fills. AddBusinessMinutes
 * moves a time forward by minutes that fall inside a calendar's daily working window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

/// <summary>
/// Purely static data access with no instance state; reader, command, parameter and formatting
/// helpers all come from the DbHelper base.
/// </summary>
internal sealed class RequestPriorityData : DbHelper
{
    #region client information
    internal const string RequestPriorityTypeName = "THDRequestPriority";
    /// <summary>
    /// Writable static flag shared by every caller in the process, so a change made anywhere is
    /// seen everywhere.
    /// </summary>
    internal static bool IsEnabled = true;
    #endregion

    #region create
    /// <summary>
    /// Allocates an empty RequestPriorityRecord and sets its default code
    /// </summary>
    internal static RequestPriorityRecord CreateRequestPriority(bool initialize = false)
    {
        // Code is assigned after FillStructFields, so the resource default replaces whatever the
        // fill produced, whether or not initialize is true.
        RequestPriorityRecord objectInfo = FillStructFields<RequestPriorityRecord>(initialize);
        objectInfo.Code = ResourceStrings.GetString(84908);
        return objectInfo;
    }
    #endregion

    #region get
    /// <summary>
    /// Get the information about a request priority from database and returns it
    /// as RequestPriorityRecord
    /// </summary>
    internal static RequestPriorityRecord GetById(int id)
    {
        DbConnection dbConnection = ConnectionFactory.CreateDefaultConnection();
        DbDataReader dataReader = null;
        // The record is pre-filled before the query, so when no row matches the caller still
        // receives this unfilled record; a struct cannot be returned as null.
        RequestPriorityRecord objectInfo = FillStructFields<RequestPriorityRecord>(false);
        try
        {
            dataReader = ExecuteReader(
                BuildSelectById(ResourceStrings.GetString(83596), id),
                dbConnection, null, true);
            // Only the first row is read; any further rows matching the id are ignored.
            if (dataReader.Read())
            {
                // Id, Sequence and Number are read as plain int, while the other numeric columns
                // use int? so a database null stays null. String columns go through ToString,
                // which turns DBNull into an empty string.
                objectInfo.Id = GetValueOrNull<int>(dataReader, ResourceStrings.GetString(83623));
                objectInfo.Sequence = GetValueOrNull<int>(dataReader, ResourceStrings.GetString(97776));
                objectInfo.Number = GetValueOrNull<int>(dataReader, ResourceStrings.GetString(97743));
                objectInfo.Title = dataReader[ResourceStrings.GetString(83706)].ToString();
                objectInfo.Description = dataReader[ResourceStrings.GetString(97624)].ToString();
                objectInfo.Owner = dataReader[ResourceStrings.GetString(97554)].ToString();
                objectInfo.Level = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(97586));
                objectInfo.Category = dataReader[ResourceStrings.GetString(97758)].ToString();
                objectInfo.Hours = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(97716));
                objectInfo.Minutes = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(97541));
                objectInfo.Days = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(83474));
                objectInfo.Weight = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(83651));
                objectInfo.Score = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(83699));
                objectInfo.Code = dataReader[ResourceStrings.GetString(83689)].ToString();
                objectInfo.Reference = dataReader[ResourceStrings.GetString(83686)].ToString();
                objectInfo.Note = dataReader[ResourceStrings.GetString(97724)].ToString();
                objectInfo.Quantity = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(97598));
                objectInfo.Limit = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(83481));
                objectInfo.Rank = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(97770));
                // Audit fields are read from the same current row by the shared base helper.
                objectInfo.RecordAuditInfo = ReadRecordFromReader(dataReader);
            }
            // Returning inside try still runs the finally block, so the connection is closed on
            // both success and exceptions.
            return objectInfo;
        }
        finally
        {
            CloseReaderAndConnection(dbConnection, dataReader);
        }
    }
    #endregion

    #region select
    /// <summary>
    /// Select request priorities from database and return them as List of RequestPriorityRecord
    /// </summary>
    internal static List<RequestPriorityRecord> GetList(string condition = "")
    {
        DbConnection dbConnection = ConnectionFactory.CreateDefaultConnection();
        DbDataReader dataReader = null;
        // With no matching rows the loop never runs and an empty list is returned rather than
        // null.
        List<RequestPriorityRecord> objectsInfoList = new List<RequestPriorityRecord>();
        try
        {
            // The condition text is handed to BuildQuery unchanged; the default empty string is
            // passed as well.
            dataReader = ExecuteReader(
                BuildQuery(ResourceStrings.GetString(98036), condition),
                dbConnection, null, true);
            while (dataReader.Read())
            {
                // A fresh record per row keeps values from one row out of the next.
                RequestPriorityRecord requestPriority = FillStructFields<RequestPriorityRecord>(false);
                // These are the same fields GetById reads, but column names come from a separate
                // set of resource ids, so a renamed column must be changed in both methods.
                requestPriority.Id = GetValueOrNull<int>(dataReader, ResourceStrings.GetString(96682));
                requestPriority.Sequence = GetValueOrNull<int>(dataReader, ResourceStrings.GetString(97912));
                requestPriority.Number = GetValueOrNull<int>(dataReader, ResourceStrings.GetString(93374));
                requestPriority.Title = dataReader[ResourceStrings.GetString(94545)].ToString();
                requestPriority.Description = dataReader[ResourceStrings.GetString(96670)].ToString();
                requestPriority.Owner = dataReader[ResourceStrings.GetString(97793)].ToString();
                requestPriority.Level = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(93567));
                requestPriority.Category = dataReader[ResourceStrings.GetString(97900)].ToString();
                requestPriority.Hours = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(93423));
                requestPriority.Minutes = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(94413));
                requestPriority.Days = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(97843));
                requestPriority.Weight = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(97837));
                requestPriority.Score = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(93337));
                requestPriority.Code = dataReader[ResourceStrings.GetString(96641)].ToString();
                requestPriority.Reference = dataReader[ResourceStrings.GetString(96653)].ToString();
                requestPriority.Note = dataReader[ResourceStrings.GetString(97851)].ToString();
                requestPriority.Quantity = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(97880));
                requestPriority.Limit = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(94236));
                requestPriority.Rank = GetValueOrNull<int?>(dataReader, ResourceStrings.GetString(96708));
                requestPriority.RecordAuditInfo = ReadRecordFromReader(dataReader);

                // put it in the list
                objectsInfoList.Add(requestPriority);
            }
            return objectsInfoList;
        }
        finally
        {
            CloseReaderAndConnection(dbConnection, dataReader);
        }
    }
    #endregion

    #region internal static methods
    /// <summary>
    /// Cuts the string members to their column lengths
    /// </summary>
    internal static RequestPriorityRecord TrimStrings(RequestPriorityRecord objectInfo)
    {
        // Each string is cut to a fixed or configured length. Owner and Code are the only members
        // passed false as the third argument.
        objectInfo.Title = TruncateString(objectInfo.Title, 1);
        objectInfo.Description = TruncateString(objectInfo.Description, IntConstants.Value(8));
        objectInfo.Owner = TruncateString(objectInfo.Owner, IntConstants.Value(8), false);
        objectInfo.Category = TruncateString(objectInfo.Category, 20);
        objectInfo.Code = TruncateString(objectInfo.Code, 1, false);
        objectInfo.Reference = TruncateString(objectInfo.Reference, IntConstants.Value(6));
        objectInfo.Note = TruncateString(objectInfo.Note, IntConstants.Value(6));
        // Audit user names inside the nested struct are truncated as well. This works because
        // objectInfo is a local copy that can be mutated in place.
        objectInfo.RecordAuditInfo.CreatedBy = TruncateString(objectInfo.RecordAuditInfo.CreatedBy, IntConstants.Value(8));
        objectInfo.RecordAuditInfo.ChangedBy = TruncateString(objectInfo.RecordAuditInfo.ChangedBy, IntConstants.Value(8));
        // The struct was passed by value, so callers must use this returned copy to see the
        // truncated strings.
        return objectInfo;
    }

    /// <summary>
    /// Adds the command parameters
    /// </summary>
    internal static void AddColumnParameters(DbCommand cmd, int opcode)
    {
        // Declares 19 column parameters in a fixed order: integers as Int32 with size 15, strings
        // with fixed or configured sizes. SetParameterValues later addresses them by name, so
        // names here and there must match.
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(91497), DbType.Int32, 15));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72345), DbType.Int32, 15));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(91308), DbType.Int32, 15));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72246), DbType.String, 1));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72413), DbType.String, IntConstants.Value(8)));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72569), DbType.String, IntConstants.Value(8)));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72531), DbType.Int32, 15));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72425), DbType.String, 20));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72470), DbType.Int32, 15));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72383), DbType.Int32, 15));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72233), DbType.Int32, 15));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72437), DbType.Int32, 15));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72753), DbType.Int32, 15));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72388), DbType.String, 1));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72271), DbType.String, IntConstants.Value(6)));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72338), DbType.String, IntConstants.Value(6)));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72543), DbType.Int32, 15));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72362), DbType.Int32, 15));
        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(72195), DbType.Int32, 15));
        // The opcode is passed on unchanged so the base can add its own parameters;
        // PrepareInsertCommand passes 2 and PrepareUpdateCommand passes 3.
        AddParameters(cmd, opcode);
    }

    /// <summary>
    /// Fills the command parameter values; a new key is generated on insert
    /// </summary>
    internal static void SetParameterValues(RequestPriorityRecord objectInfo, DbCommand cmd, int opcode)
    {
        // A new key is drawn from the counter only for opcode 2 with Id -1. Example: Id -1 with
        // opcode 2 gets the next counter value; Id -1 with opcode 3, or Id 7 with opcode 2, is
        // written as given.
        if (opcode == 2 && objectInfo.Id == -1)
        {
            objectInfo.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(71593), "");
        }
        // The key is set only on this local copy of the struct and on the command parameter.
        cmd.Parameters[ResourceStrings.GetString(71637)].Value = NullableIntToDbValue(objectInfo.Id);
        // The tenant parameter always takes GetTenantId rather than any record field.
        cmd.Parameters[ResourceStrings.GetString(67936)].Value = NullableIntToDbValue(GetTenantId());
        cmd.Parameters[ResourceStrings.GetString(71429)].Value = NullableIntToDbValue(objectInfo.Number);
        cmd.Parameters[ResourceStrings.GetString(71493)].Value = StringToDbValue(objectInfo.Title);
        cmd.Parameters[ResourceStrings.GetString(71543)].Value = StringToDbValue(objectInfo.Description);
        cmd.Parameters[ResourceStrings.GetString(67669)].Value = StringToDbValue(objectInfo.Owner);
        cmd.Parameters[ResourceStrings.GetString(71447)].Value = NullableIntToDbValue(objectInfo.Level);
        cmd.Parameters[ResourceStrings.GetString(71528)].Value = StringToDbValue(objectInfo.Category);
        cmd.Parameters[ResourceStrings.GetString(67614)].Value = NullableIntToDbValue(objectInfo.Hours);
        cmd.Parameters[ResourceStrings.GetString(67742)].Value = NullableIntToDbValue(objectInfo.Minutes);
        cmd.Parameters[ResourceStrings.GetString(67600)].Value = NullableIntToDbValue(objectInfo.Days);
        cmd.Parameters[ResourceStrings.GetString(71484)].Value = NullableIntToDbValue(objectInfo.Weight);
        cmd.Parameters[ResourceStrings.GetString(71298)].Value = NullableIntToDbValue(objectInfo.Score);
        cmd.Parameters[ResourceStrings.GetString(67590)].Value = StringToDbValue(objectInfo.Code);
        cmd.Parameters[ResourceStrings.GetString(71670)].Value = StringToDbValue(objectInfo.Reference);
        cmd.Parameters[ResourceStrings.GetString(67700)].Value = StringToDbValue(objectInfo.Note);
        cmd.Parameters[ResourceStrings.GetString(67836)].Value = NullableIntToDbValue(objectInfo.Quantity);
        cmd.Parameters[ResourceStrings.GetString(67662)].Value = NullableIntToDbValue(objectInfo.Limit);
        cmd.Parameters[ResourceStrings.GetString(67771)].Value = NullableIntToDbValue(objectInfo.Rank);
        // The base fills the values for the parameters it added for this opcode in AddParameters.
        AddParameterValues(cmd, opcode);
    }
    #endregion

    #region insert
    /// <summary>
    /// Convenience overload that passes no connection or transaction.
    /// </summary>
    internal static int Save(RequestPriorityRecord objectInfo)
    {
        return SaveWithTransaction(objectInfo, null, null);
    }

    /// <summary>
    /// Inserts the record and returns its key, or -1 when no row was written
    /// </summary>
    internal static int SaveWithTransaction(RequestPriorityRecord objectInfo, DbConnection dbConn, DbTransaction dbTrn)
    {
        // Strings are trimmed before they are inlined into the statement text below.
        objectInfo = TrimStrings(objectInfo);
        // Id -1 marks a record without a key; any other Id is inserted as given.
        if (objectInfo.Id == -1)
        {
            objectInfo.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(66776), "");
        }
        // The statement is a fixed sequence of resource fragments with values between them, so
        // fragments and values must stay in column order. Strings go through QuoteOrNull and
        // nullable ints through NullableIntToString. Owner and Code appear only as the @Owner and
        // @Code placeholders bound below. The audit part takes the current Unix seconds, the null
        // text and the record's RowVersion.
        string opStatementSQl = string.Concat(new string[]
        {
            ResourceStrings.GetString(66807),
            Environment.NewLine,
            ResourceStrings.GetString(66005),
            string.Format(ResourceStrings.GetString(65670), objectInfo.Id, GetTenantId(), objectInfo.Number),
            ResourceStrings.GetString(81056),
            QuoteOrNull(objectInfo.Title),
            ResourceStrings.GetString(81080),
            QuoteOrNull(objectInfo.Description),
            ResourceStrings.GetString(80898),
            "@Owner",
            ResourceStrings.GetString(80926),
            NullableIntToString(objectInfo.Level),
            ResourceStrings.GetString(80919),
            QuoteOrNull(objectInfo.Category),
            ResourceStrings.GetString(81080),
            NullableIntToString(objectInfo.Hours),
            ResourceStrings.GetString(81080),
            NullableIntToString(objectInfo.Minutes),
            ResourceStrings.GetString(80919),
            NullableIntToString(objectInfo.Days),
            ResourceStrings.GetString(80919),
            NullableIntToString(objectInfo.Weight),
            ResourceStrings.GetString(80919),
            NullableIntToString(objectInfo.Score),
            ResourceStrings.GetString(80912),
            "@Code",
            ResourceStrings.GetString(80926),
            QuoteOrNull(objectInfo.Reference),
            ResourceStrings.GetString(80919),
            QuoteOrNull(objectInfo.Note),
            ResourceStrings.GetString(80919),
            string.Format(ResourceStrings.GetString(80942), UnixTime.UnixSecondsNow(), GetNullText(), FormatNullableDouble(objectInfo.RecordAuditInfo.RowVersion)),
            ResourceStrings.GetString(81056),
            NullableIntToString(objectInfo.Quantity),
            ResourceStrings.GetString(80919),
            NullableIntToString(objectInfo.Limit),
            ResourceStrings.GetString(80919),
            NullableIntToString(objectInfo.Rank),
            ResourceStrings.GetString(80954)
        });
        // Success requires exactly one affected row. Zero or several rows both yield -1, but the
        // Id drawn above has already been taken from the counter.
        if (ExecuteNonQuery(opStatementSQl, dbConn, dbTrn, CreateParameter("Owner", objectInfo.Owner), CreateParameter("Code", objectInfo.Code)) == 1)
        {
            return objectInfo.Id;
        }
        return -1;
    }

    /// <summary>
    /// Create the 'insert' command instance.
    /// </summary>
    internal static DbCommand PrepareInsertCommand(DbConnection conn)
    {
        // Command text is two resource fragments joined by a newline, with parameters declared for
        // opcode 2.
        DbCommand cmd = CreateCommand(ResourceStrings.GetString(80950) + Environment.NewLine + ResourceStrings.GetString(81499), conn);
        AddColumnParameters(cmd, 2);
        // The connection is opened here, so the caller passes an unopened one and owns both the
        // open connection and the returned command afterwards.
        conn.Open();
        // Prepare runs only after the parameters exist and the connection is open.
        cmd.Prepare();
        return cmd;
    }
    #endregion

    #region update
    /// <summary>
    /// Convenience overload that passes no connection or transaction.
    /// </summary>
    internal static bool Update(RequestPriorityRecord objectInfo)
    {
        return UpdateWithTransaction(objectInfo, null, null);
    }

    /// <summary>
    /// Updates the record; fails only when the statement reports an error
    /// </summary>
    internal static bool UpdateWithTransaction(RequestPriorityRecord objectInfo, DbConnection dbConn, DbTransaction dbTrn)
    {
        // Trimming happens before the values are inlined into the statement.
        objectInfo = TrimStrings(objectInfo);
        // Fragments set every column except key and tenant, then end with filters on Id and
        // GetTenantId. Owner and Code are bound as @Owner and @Code parameters, not inlined.
        string opStatementSQl = string.Concat(new string[]
        {
            ResourceStrings.GetString(80122),
            string.Format(ResourceStrings.GetString(79899), objectInfo.Number),
            ResourceStrings.GetString(79932),
            QuoteOrNull(objectInfo.Title),
            ResourceStrings.GetString(79920),
            QuoteOrNull(objectInfo.Description),
            ResourceStrings.GetString(79957),
            "@Owner",
            ResourceStrings.GetString(80775),
            NullableIntToString(objectInfo.Level),
            ResourceStrings.GetString(80811),
            QuoteOrNull(objectInfo.Category),
            ResourceStrings.GetString(80676),
            NullableIntToString(objectInfo.Hours),
            ResourceStrings.GetString(80692),
            NullableIntToString(objectInfo.Minutes),
            ResourceStrings.GetString(80730),
            NullableIntToString(objectInfo.Days),
            ResourceStrings.GetString(80766),
            NullableIntToString(objectInfo.Weight),
            ResourceStrings.GetString(80515),
            NullableIntToString(objectInfo.Score),
            ResourceStrings.GetString(80548),
            "@Code",
            ResourceStrings.GetString(80565),
            QuoteOrNull(objectInfo.Reference),
            ResourceStrings.GetString(80583),
            QuoteOrNull(objectInfo.Note),
            ResourceStrings.GetString(80602),
            string.Format(ResourceStrings.GetString(80628), UnixTime.UnixSecondsNow(), GetNullText(), FormatNullableDouble(objectInfo.RecordAuditInfo.RowVersion)),
            ResourceStrings.GetString(80436),
            NullableIntToString(objectInfo.Quantity),
            ResourceStrings.GetString(80455),
            NullableIntToString(objectInfo.Limit),
            ResourceStrings.GetString(80471),
            NullableIntToString(objectInfo.Rank),
            ResourceStrings.GetString(80504),
            string.Format(ResourceStrings.GetString(80506), objectInfo.Id),
            string.Format(ResourceStrings.GetString(79255), GetTenantId())
        });
        // Any non-negative count counts as success. Example: an Id that matches no row gives 0
        // affected rows and still returns true; only a negative result gives false.
        return ExecuteNonQuery(opStatementSQl, dbConn, dbTrn, CreateParameter("Owner", objectInfo.Owner), CreateParameter("Code", objectInfo.Code)) >= 0;
    }

    /// <summary>
    /// Create the 'update' command instance.
    /// </summary>
    internal static DbCommand PrepareUpdateCommand(DbConnection conn)
    {
        // Single-fragment command text with parameters declared for opcode 3; the open and Prepare
        // order matches PrepareInsertCommand.
        DbCommand cmd = CreateCommand(ResourceStrings.GetString(79295), conn);
        AddColumnParameters(cmd, 3);
        conn.Open();
        cmd.Prepare();
        return cmd;
    }
    #endregion

    #region queries
    /// <summary>
    /// Builds a count query by appending optional filters to a base select; the result comes from
    /// ExecuteScalarInt.
    /// </summary>
    internal static int CountByNameAndCode(int kind, int excludedId, string name, string code)
    {
        string opStatementSQl = ResourceStrings.GetString(79390);
        // A null or empty name adds no name filter, and the same holds for code below.
        if (!string.IsNullOrEmpty(name))
        {
            // Single quotes are doubled before the text is placed inside the formatted fragment.
            opStatementSQl += string.Format(ResourceStrings.GetString(79472), EscapeSqlText(name));
        }
        if (!string.IsNullOrEmpty(code))
        {
            opStatementSQl += string.Format(ResourceStrings.GetString(78103), EscapeSqlText(code));
        }
        // The tenant filter is appended on every call, whichever optional filters were added.
        opStatementSQl += BuildTenantFilter("");
        // excludedId is used only when kind is 3, the value PrepareUpdateCommand passes as opcode.
        // Example: kind 2 with excludedId 5 excludes nothing.
        if (kind == 3)
        {
            opStatementSQl += string.Format(ResourceStrings.GetString(78129), excludedId);
        }
        return ExecuteScalarInt(opStatementSQl, null);
    }

    /// <summary>
    /// Looks up an id by code, adding a filter that depends on the configured database type
    /// setting.
    /// </summary>
    internal static int FindIdByCode(string code, int? categoryId)
    {
        // A null code escapes to null, and string.Format renders that as empty text.
        string opStatementSQl = string.Format(ResourceStrings.GetString(78661), EscapeSqlText(code));
        string parameterText = HelpDeskSettings.GetParameterText(HelpDeskSettings.HdApplicationParametersEnumType.DatabaseType);
        // For the first database type a category is required: with none, -1 is returned without
        // running any query. The second type appends a fixed fragment, and any other type adds
        // nothing.
        if (parameterText == ResourceStrings.GetString(77219))
        {
            if (!categoryId.HasValue)
            {
                return -1;
            }
            opStatementSQl += string.Format(ResourceStrings.GetString(77276), categoryId);
        }
        else if (parameterText == ResourceStrings.GetString(76904))
        {
            opStatementSQl += ResourceStrings.GetString(77326);
        }
        return ExecuteScalarInt(opStatementSQl, null);
    }

    /// <summary>
    /// Doubles single quotes so the text stays inside a quoted SQL literal, for example it's
    /// becomes it''s; null is returned as null.
    /// </summary>
    private static string EscapeSqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Adds the given number of minutes to the start time, counting only the minutes
    /// that lie inside the working hours of the calendar's weekdays
    /// </summary>
    public static DateTime AddBusinessMinutes(int? calendarId, DateTime start, int minutes)
    {
        // A calendar row is loaded only when an id is given.
        DataTable calendarTable = null;
        if (calendarId.HasValue)
        {
            calendarTable = ExecuteDataTable(ResourceStrings.GetString(76246) + string.Format(ResourceStrings.GetString(75783), calendarId), null);
        }
        DateTime current = start;
        // Without a calendar id or row the minutes are added as plain clock time. A zero or
        // negative count is applied too, unlike the calendar path, where the loop never runs and
        // start is returned.
        if (calendarTable == null || calendarTable.Rows.Count == 0)
        {
            return start.AddMinutes(minutes);
        }
        // Only the first calendar row is used.
        DataRow calendarRow = calendarTable.Rows[0];
        // Moves one minute or one whole day per step, with the step count capped by the product of
        // two configured values. If the cap is reached first, the time reached so far is returned.
        for (int step = 0; minutes > 0 && step < IntConstants.Value(113) * IntConstants.Value(112); step++)
        {
            // Column names are the English weekday name, as DayOfWeek.ToString gives it, followed
            // by a resource suffix.
            string dayName = current.DayOfWeek.ToString();
            int? columnValue = GetRowValue<int?>(calendarRow, dayName + ResourceStrings.GetString(75903));
            // The stored value is divided by a configured divisor, and the quotient is compared
            // below with minutes since midnight.
            int? startMinute = columnValue.HasValue ? columnValue.Value / IntConstants.Value(73) : null;
            columnValue = GetRowValue<int?>(calendarRow, dayName + ResourceStrings.GetString(75889));
            int? endMinute = columnValue.HasValue ? columnValue.Value / IntConstants.Value(73) : null;
            // A day with neither bound set has no working time, so current jumps to the next
            // midnight. That jump uses one step of the cap.
            if (!startMinute.HasValue && !endMinute.HasValue)
            {
                current = current.Date.AddDays(1);
                continue;
            }
            // When only one bound is missing, the window runs from midnight or up to the
            // configured end value.
            if (!startMinute.HasValue)
            {
                startMinute = 0;
            }
            if (!endMinute.HasValue)
            {
                endMinute = IntConstants.Value(112);
            }
            TimeSpan timeOfDay = current.TimeOfDay;
            // Start is inclusive and end exclusive. Example: bounds 540 and 1020 count 16:59 but
            // not 17:00.
            if (timeOfDay.TotalMinutes >= startMinute.Value && timeOfDay.TotalMinutes < endMinute.Value)
            {
                minutes--;
            }
            // Time advances after a minute is counted. Example: a start of 9:00 inside the window
            // with minutes 2 counts 9:00 and 9:01 and returns 9:02.
            current = current.AddMinutes(1);
            if (minutes <= 0)
            {
                break;
            }
        }
        return current;
    }
    #endregion

    /// <summary>
    /// Value type: assignment and argument passing copy it, so methods that change a record return
    /// it or work on a local copy.
    /// </summary>
    internal struct RequestPriorityRecord
    {
        internal DbHelper.OptionsRecord DOStatus;
        /// <summary>
        /// -1 means no key has been assigned yet, which makes SaveWithTransaction and
        /// SetParameterValues with opcode 2 take the next counter value.
        /// </summary>
        internal int Id;
        internal int Sequence;
        internal int Number;
        internal string Title;
        internal string Description;
        internal string Owner;
        /// <summary>
        /// Nullable ints carry database null both ways: GetValueOrNull reads it and
        /// NullableIntToDbValue or NullableIntToString write it back.
        /// </summary>
        internal int? Level;
        internal string Category;
        internal int? Hours;
        internal int? Minutes;
        internal int? Days;
        internal int? Weight;
        internal int? Score;
        internal string Code;
        internal string Reference;
        internal string Note;
        internal int? Quantity;
        internal int? Limit;
        internal int? Rank;
        /// <summary>
        /// Nested audit data filled by ReadRecordFromReader. CreatedBy and ChangedBy are truncated
        /// in TrimStrings, and RowVersion is written into the insert and update statements.
        /// </summary>
        internal DbHelper.EmailRecord RecordAuditInfo;
    }
}
