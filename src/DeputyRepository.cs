/*
 * Moves rows of one table between the database and the Record struct. Reads open a data reader on
 * the default connection and copy each column into a field. Inserts and updates fill a SQL
 * template from ResourceStrings with string.Format, after PrepareFields has cut the strings down.
 * A second write path uses prepared commands: PrepareInsertCommand or PrepareUpdateCommand
 * declares and prepares the parameters once, and SetParameterValues then fills them for each
 * record. The date-based queries first collect matching keys and then load each record through
 * LoadById, which opens its own connection per key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

/// <summary>
/// Unqualified calls such as GetValueOrNull, ExecuteNonQuery and CloseReaderAndConnection resolve
/// through the DbHelper base class, since nothing in this class declares them.
/// </summary>
internal sealed class DeputyRepository : DbHelper
{
    internal const string TableName = "TDeputy";
    internal static bool IsEnabled = true;
    internal const string Marker = "H";

    /// <summary>
    /// Record is a value type, so a method that changes a Record parameter changes only its own
    /// copy and must return it for the caller to see the change.
    /// </summary>
    internal struct Record
    {
        internal DbHelper.OptionsRecord DOStatus;
        internal int Id;
        internal int TenantId;
        internal string Title;
        internal string Name;
        internal string Description;
        internal long ValidFrom;
        internal long ValidTo;
        internal string Code;
        internal string Category;
        internal string Notes;
        internal string Remarks;
        internal int CategoryId;
        internal int SolverId;
        internal int DeputyId;
        internal int SolverGroupId;
        /// <summary>
        /// Filled by DbHelper.ReadRecordFromReader from the same reader row; writes use its
        /// CreatedBy, ChangedBy and RowVersion members.
        /// </summary>
        internal DbHelper.EmailRecord RecordAuditInfo;
    }

    /// <summary>
    /// Starts from FillStructFields defaults, or sample values when asked, then overwrites Title
    /// and Category with the same resource string, so those two fields never keep a sample value.
    /// </summary>
    internal static Record NewRecord(bool fillSampleValues = false)
    {
        Record ret = DbHelper.FillStructFields<Record>(fillSampleValues);
        ret.Title = ResourceStrings.GetString(23687);
        ret.Category = ResourceStrings.GetString(23687);
        return ret;
    }

    /// <summary>
    /// Reads only the first matching row. When nothing matches, the record comes back exactly as
    /// FillStructFields(false) built it, with no exception and no null.
    /// </summary>
    internal static Record LoadById(int ID)
    {
        DbConnection conn = ConnectionFactory.CreateDefaultConnection();
        DbDataReader rdr = null;
        Record ret = DbHelper.FillStructFields<Record>(false);
        try
        {
            rdr = DbHelper.ExecuteReader(DbHelper.BuildSelectById(ResourceStrings.GetString(24234), ID), conn, null, true);
            // The finally block still runs on the early return inside this branch, so the reader
            // and connection are closed on every path, including an exception.
            if (rdr.Read() == true)
            {
                ret.Id = GetValueOrNull<int>(rdr, ResourceStrings.GetString(24264));
                ret.TenantId = GetValueOrNull<int>(rdr, ResourceStrings.GetString(24135));
                // A NULL string column comes back as an empty string, because DBNull.ToString
                // returns String.Empty; numeric columns go through GetValueOrNull instead.
                ret.Title = rdr[ResourceStrings.GetString(22186)].ToString();
                ret.Name = rdr[ResourceStrings.GetString(22742)].ToString();
                ret.Description = rdr[ResourceStrings.GetString(22679)].ToString();
                ret.ValidFrom = GetValueOrNull<long>(rdr, ResourceStrings.GetString(22433));
                ret.ValidTo = GetValueOrNull<long>(rdr, ResourceStrings.GetString(22691));
                ret.Code = rdr[ResourceStrings.GetString(22665)].ToString();
                ret.Category = rdr[ResourceStrings.GetString(22698)].ToString();
                ret.Notes = rdr[ResourceStrings.GetString(22659)].ToString();
                ret.Remarks = rdr[ResourceStrings.GetString(22705)].ToString();
                ret.CategoryId = GetValueOrNull<int>(rdr, ResourceStrings.GetString(24121));
                ret.SolverId = GetValueOrNull<int>(rdr, ResourceStrings.GetString(22178));
                ret.DeputyId = GetValueOrNull<int>(rdr, ResourceStrings.GetString(22363));
                ret.SolverGroupId = GetValueOrNull<int>(rdr, ResourceStrings.GetString(24297));
                ret.RecordAuditInfo = DbHelper.ReadRecordFromReader(rdr);
                return ret;
            }
        }
        finally
        {
            CloseReaderAndConnection(conn, rdr);
        }
        return ret;
    }

    /// <summary>
    /// The condition is passed to BuildQuery with the base query; the empty default applies no
    /// extra filter. When no rows match, the result is an empty list, not null.
    /// </summary>
    internal static List<Record> LoadByFilter(string condition = "")
    {
        DbConnection conn = ConnectionFactory.CreateDefaultConnection();
        DbDataReader rdr = null;
        List<Record> ret = new List<Record>();
        Record rec;
        try
        {
            rdr = DbHelper.ExecuteReader(DbHelper.BuildQuery(ResourceStrings.GetString(22227), condition), conn, null, true);
            while (rdr.Read())
            {
                // Each row starts from fresh defaults, so no field value can carry over from the
                // previous row.
                rec = DbHelper.FillStructFields<Record>(false);
                rec.Id = GetValueOrNull<int>(rdr, ResourceStrings.GetString(20394));
                rec.TenantId = GetValueOrNull<int>(rdr, ResourceStrings.GetString(17661));
                rec.Title = rdr[ResourceStrings.GetString(20379)].ToString();
                rec.Name = rdr[ResourceStrings.GetString(19542)].ToString();
                rec.Description = rdr[ResourceStrings.GetString(19562)].ToString();
                rec.ValidFrom = GetValueOrNull<long>(rdr, ResourceStrings.GetString(28406));
                rec.ValidTo = GetValueOrNull<long>(rdr, ResourceStrings.GetString(20431));
                rec.Code = rdr[ResourceStrings.GetString(28160)].ToString();
                rec.Category = rdr[ResourceStrings.GetString(22265)].ToString();
                rec.Notes = rdr[ResourceStrings.GetString(28182)].ToString();
                rec.Remarks = rdr[ResourceStrings.GetString(17413)].ToString();
                rec.CategoryId = GetValueOrNull<int>(rdr, ResourceStrings.GetString(19759));
                rec.SolverId = GetValueOrNull<int>(rdr, ResourceStrings.GetString(28216));
                rec.DeputyId = GetValueOrNull<int>(rdr, ResourceStrings.GetString(19820));
                rec.SolverGroupId = GetValueOrNull<int>(rdr, ResourceStrings.GetString(19510));
                rec.RecordAuditInfo = DbHelper.ReadRecordFromReader(rdr);
                ret.Add(rec);
            }
        }
        finally
        {
            CloseReaderAndConnection(conn, rdr);
        }
        return ret;
    }

    /// <summary>
    /// Caps each string at its length limit and returns the changed copy; InsertRecord and
    /// UpdateRecord assign the result back before they build any SQL. Notes, Remarks and the two
    /// audit names use limits from IntConstants rather than literals.
    /// </summary>
    internal static Record PrepareFields(Record rec)
    {
        rec.Title = DbHelper.TruncateString(rec.Title, 1);
        rec.Name = DbHelper.TruncateString(rec.Name, 1);
        rec.Description = DbHelper.TruncateString(rec.Description, 1);
        rec.Code = DbHelper.TruncateString(rec.Code, 1);
        rec.Category = DbHelper.TruncateString(rec.Category, 1);
        rec.Notes = DbHelper.TruncateString(rec.Notes, IntConstants.Value(6));
        rec.Remarks = DbHelper.TruncateString(rec.Remarks, IntConstants.Value(6));
        rec.RecordAuditInfo.CreatedBy = DbHelper.TruncateString(rec.RecordAuditInfo.CreatedBy, IntConstants.Value(8));
        rec.RecordAuditInfo.ChangedBy = DbHelper.TruncateString(rec.RecordAuditInfo.ChangedBy, IntConstants.Value(8));
        return rec;
    }

    #region Helper Functions

    /// <summary>
    /// Declares fifteen parameters in a fixed order with their types and sizes, then lets
    /// DbHelper.AddParameters add whatever the Case value needs (2 for insert, 3 for update as
    /// called below). SetParameterValues looks each parameter up by name, so every name it uses
    /// must have been declared here.
    /// </summary>
    internal static void AddColumnParameters(DbCommand cmdObj, int Case)
    {
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(27038), DbType.Int32, 15));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(27097), DbType.Int32, 15));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(26933), DbType.String, 1));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(26497), DbType.String, 1));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(26600), DbType.String, 1));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(26526), DbType.Int32, 15));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(26586), DbType.Int32, 15));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(26511), DbType.String, 1));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(27067), DbType.String, 1));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(25704), DbType.String, IntConstants.Value(6)));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(26382), DbType.String, IntConstants.Value(6)));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(27053), DbType.Int32, 15));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(26925), DbType.Int32, 15));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(26623), DbType.Int32, 15));
        cmdObj.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(26740), DbType.Int32, 15));
        DbHelper.AddParameters(cmdObj, Case);
    }

    /// <summary>
    /// Case must match the value used when the command was built. Under Case 2, a record without a
    /// positive Id gets one from the counter before any value is set.
    /// </summary>
    internal static void SetParameterValues(Record rec, DbCommand cmdObj, int Case)
    {
        if (Case == 2 && rec.Id <= 0)
        {
            // The new Id goes only into the command parameter; the caller's Record keeps its old
            // Id because rec is a copy.
            rec.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(26293), "");
        }

        cmdObj.Parameters[ResourceStrings.GetString(26367)].Value = NullableIntToDbValue(rec.Id);
        // The tenant comes from DbHelper.GetTenantId, not rec.TenantId, so a record loaded under
        // another tenant is written under the current one.
        cmdObj.Parameters[ResourceStrings.GetString(26136)].Value = NullableIntToDbValue(DbHelper.GetTenantId());
        cmdObj.Parameters[ResourceStrings.GetString(26188)].Value = StringToDbValue(rec.Title);
        cmdObj.Parameters[ResourceStrings.GetString(26355)].Value = StringToDbValue(rec.Name);
        cmdObj.Parameters[ResourceStrings.GetString(48946)].Value = StringToDbValue(rec.Description);
        cmdObj.Parameters[ResourceStrings.GetString(49140)].Value = NullableLongToDbValue(rec.ValidFrom);
        cmdObj.Parameters[ResourceStrings.GetString(26123)].Value = NullableLongToDbValue(rec.ValidTo);
        cmdObj.Parameters[ResourceStrings.GetString(26236)].Value = StringToDbValue(rec.Code);
        cmdObj.Parameters[ResourceStrings.GetString(48954)].Value = StringToDbValue(rec.Category);
        cmdObj.Parameters[ResourceStrings.GetString(25020)].Value = StringToDbValue(rec.Notes);
        cmdObj.Parameters[ResourceStrings.GetString(26165)].Value = StringToDbValue(rec.Remarks);
        cmdObj.Parameters[ResourceStrings.GetString(26156)].Value = NullableIntToDbValue(rec.CategoryId);
        cmdObj.Parameters[ResourceStrings.GetString(25065)].Value = NullableIntToDbValue(rec.SolverId);
        cmdObj.Parameters[ResourceStrings.GetString(24901)].Value = NullableIntToDbValue(rec.DeputyId);
        cmdObj.Parameters[ResourceStrings.GetString(24862)].Value = NullableIntToDbValue(rec.SolverGroupId);
        // The Case-specific parameters added by AddParameters get their values here, after the
        // fifteen column values.
        DbHelper.AddParameterValues(cmdObj, Case);
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, for example O'Neil
    /// becomes O''Neil; null stays null. Notes and Remarks go through DbHelper.QuoteOrNull instead.
    /// </summary>
    private static string EscapeText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    #endregion

    #region Overloading: Create()
    internal static int Insert(Record rec)
    {
        return InsertRecord(rec, null, null);
    }

    /// <summary>
    /// Insert passes null for both the connection and the transaction. Returns the Id only when
    /// exactly one row is affected, and -1 for any other count.
    /// </summary>
    internal static int InsertRecord(Record rec, DbConnection conn, DbTransaction trans)
    {
        rec = PrepareFields(rec);
        // Only a zero or negative Id draws a new value from the counter; a positive Id is inserted
        // as given.
        if (rec.Id <= 0)
        {
            rec.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(48988), "");
        }

        string SQLCommand = ResourceStrings.GetString(49002);
        // Each index fills the matching {n} placeholder in the template, so reordering this array
        // changes which column gets which value.
        object[] pt = new object[18];
        pt[0] = rec.Id;
        pt[1] = DbHelper.GetTenantId();
        pt[2] = EscapeText(rec.Title);
        pt[3] = EscapeText(rec.Name);
        pt[4] = EscapeText(rec.Description);
        pt[5] = rec.ValidFrom;
        pt[6] = rec.ValidTo;
        pt[7] = EscapeText(rec.Code);
        pt[8] = EscapeText(rec.Category);
        pt[9] = DbHelper.QuoteOrNull(rec.Notes);
        pt[10] = DbHelper.QuoteOrNull(rec.Remarks);
        // The current Unix time in seconds goes into the template with the other values.
        pt[11] = UnixTime.UnixSecondsNow();
        pt[12] = DbHelper.GetNullText();
        pt[13] = DbHelper.FormatNullableDouble(rec.RecordAuditInfo.RowVersion);
        pt[14] = rec.CategoryId;
        pt[15] = rec.SolverId;
        pt[16] = rec.DeputyId;
        pt[17] = rec.SolverGroupId;
        if (ExecuteNonQuery(string.Format(SQLCommand, pt), conn, trans) == 1)
        {
            return rec.Id;
        }

        return -1;
    }

    /// <summary>
    /// Opens the connection it is given, which fails if that connection is already open, and
    /// prepares the command only after opening it. The caller owns both the command and the
    /// connection, and must still call SetParameterValues with Case 2 before each execution.
    /// </summary>
    internal static DbCommand PrepareInsertCommand(DbConnection connection)
    {
        DbCommand cmdObj = DbHelper.CreateCommand(ResourceStrings.GetString(47306), connection);
        AddColumnParameters(cmdObj, 2);
        connection.Open();
        // Prepare the command
        cmdObj.Prepare();
        return cmdObj;
    }
    #endregion

    #region Overloading: Edit()
    internal static bool Update(Record rec)
    {
        return UpdateRecord(rec, null, null);
    }

    /// <summary>
    /// Uses the same values as InsertRecord, but Id and tenant come last at indexes 16 and 17, and
    /// no new Id is ever drawn. Returns true only when exactly one row is affected.
    /// </summary>
    internal static bool UpdateRecord(Record rec, DbConnection conn, DbTransaction trans)
    {
        rec = PrepareFields(rec);
        string SQLCommand = ResourceStrings.GetString(46491);
        object[] pt = new object[18];
        pt[0] = EscapeText(rec.Title);
        pt[1] = EscapeText(rec.Name);
        pt[2] = EscapeText(rec.Description);
        pt[3] = rec.ValidFrom;
        pt[4] = rec.ValidTo;
        pt[5] = EscapeText(rec.Code);
        pt[6] = EscapeText(rec.Category);
        pt[7] = DbHelper.QuoteOrNull(rec.Notes);
        pt[8] = DbHelper.QuoteOrNull(rec.Remarks);
        pt[9] = UnixTime.UnixSecondsNow();
        pt[10] = DbHelper.GetNullText();
        pt[11] = DbHelper.FormatNullableDouble(rec.RecordAuditInfo.RowVersion);
        pt[12] = rec.CategoryId;
        pt[13] = rec.SolverId;
        pt[14] = rec.DeputyId;
        pt[15] = rec.SolverGroupId;
        pt[16] = rec.Id;
        pt[17] = DbHelper.GetTenantId();
        return ExecuteNonQuery(string.Format(SQLCommand, pt), conn, trans) == 1;
    }

    /// <summary>
    /// Works like PrepareInsertCommand but declares the Case 3 parameters, so SetParameterValues
    /// must also be called with Case 3.
    /// </summary>
    internal static DbCommand PrepareUpdateCommand(DbConnection connection)
    {
        DbCommand cmdObj = DbHelper.CreateCommand(ResourceStrings.GetString(46194), connection);
        AddColumnParameters(cmdObj, 3);
        connection.Open();
        // Prepare the command
        cmdObj.Prepare();
        return cmdObj;
    }
    #endregion

    /// <summary>
    /// Returns true whenever the statement reports zero or more affected rows, and false only for a
    /// negative count.
    /// </summary>
    internal static bool IsDatabaseEmpty()
    {
        return ExecuteNonQuery(ResourceStrings.GetString(45321), null, null) >= 0;
    }

    /// <summary>
    /// Today's local midnight, in Unix seconds, is the only value put into the key query. The
    /// method then runs one LoadById, with its own connection, for every key returned.
    /// </summary>
    internal static List<Record> LoadToday()
    {
        List<Record> recordInfo = new List<Record>();

        foreach (int id in DbHelper.GetKeyList(string.Format(ResourceStrings.GetString(45391), UnixTime.ToUnixSeconds(DateTime.Now.Date)), ResourceStrings.GetString(45303)))
        {
            recordInfo.Add(LoadById(id));
        }

        return recordInfo;
    }

    /// <summary>
    /// The same midnight value fills two placeholders in the key query.
    /// </summary>
    internal static List<Record> LoadEndedWithRequests()
    {
        DateTime now = DateTime.Now;
        long today = UnixTime.ToUnixSeconds(now.Date);
        List<Record> recordInfo = new List<Record>();

        foreach (int id in DbHelper.GetKeyList(string.Format(ResourceStrings.GetString(45064), today, today), ResourceStrings.GetString(45996)))
        {
            recordInfo.Add(LoadById(id));
        }

        return recordInfo;
    }

    internal static bool IsTodayRecorded(int categoryId, int solverId)
    {
        long today = UnixTime.ToUnixSeconds(DateTime.Now.Date);
        // True only when the scalar is exactly 1; for example, a result of 2 gives false just like
        // 0 does.
        return (DbHelper.ExecuteScalarInt(string.Format(ResourceStrings.GetString(45985), today, today, categoryId, solverId), null) == 1);
    }

    internal static List<int> ListOpenRequestIds(int categoryId, int solverId)
    {
        // The status list from RequestStatusData.BuildStatusList goes into the query text after
        // the category and solver ids.
        return DbHelper.GetKeyList(string.Format(ResourceStrings.GetString(45907), categoryId, solverId, RequestStatusData.BuildStatusList()), ResourceStrings.GetString(44534));
    }

    /// <summary>
    /// A value of -1 leaves out the clause for validFrom, validTo or deputyId. For example,
    /// validFrom=-1, validTo=500, deputyId=-1 and mode=2 gives the base query, the validTo clause
    /// and the tenant filter. Only mode 3 adds the clause with excludedId.
    /// </summary>
    internal static int CountMatching(int mode, int excludedId, long validFrom, long validTo, int deputyId)
    {
        string sql = ResourceStrings.GetString(44317);

        if (validFrom != -1)
        {
            sql += string.Format(ResourceStrings.GetString(44410), validFrom);
        }

        if (validTo != -1)
        {
            sql += string.Format(ResourceStrings.GetString(45012), validTo);
        }

        if (deputyId != -1)
        {
            sql += string.Format(ResourceStrings.GetString(45054), deputyId);
        }

        // The tenant filter is always added, after the optional clauses and before the mode 3
        // clause.
        sql += DbHelper.BuildTenantFilter("");

        if (mode == 3)
        {
            sql += string.Format(ResourceStrings.GetString(44852), excludedId);
        }

        return DbHelper.ExecuteScalarInt(sql, null);
    }
}
