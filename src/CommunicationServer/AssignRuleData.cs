using System.Collections.Generic;
using System.Data;
using System.Data.Common;

/// <summary>
/// Reads and writes MELRILIXAssignRule rows, and looks up rules joined to MELRILIXContent by CntID.
/// Record fields map to columns with other names, e.g. Priority to CntId, Kind to FlowStatus and
/// Code to DfnId; FindById shows the full mapping.
/// </summary>
internal sealed class AssignRuleData : DbHelper
{
    internal const string AssignRuleKey = "MELRILIXAssignRule";

    internal static bool IsEnabled = true;

    /// <summary>
    /// FlowStatus values. The lookup queries below count only rows that hold one of these three.
    /// </summary>
    internal const string StatusSingle = "S";
    internal const string StatusMultiple = "M";
    internal const string StatusAll = "A";

    /// <summary>
    /// This is a struct, so every call gets a copy. An Id assigned inside InsertInTransaction or
    /// SetParameterValues does not reach the caller's variable.
    /// </summary>
    internal struct AssignRuleRecord
    {
        internal DbHelper.OptionsRecord DOStatus;
        internal int Id;
        internal int Revision;
        internal int Priority;
        internal string Code;
        internal string Kind;
        internal string Label;
        internal string Description;
        internal string Group;
        internal int? LimitValue;
        internal string Remarks;
        internal string Owner;
        internal string Category;
        internal int? ExpiryDays;
        internal int? Rank;
        internal int? Score;
        internal int? Threshold;
        internal int? Weight;
        internal int? MaxValue;
        internal int? Offset;
        internal int? Span;
        internal int? Cap;
        internal DbHelper.EmailRecord RecordAuditInfo;
    }

    /// <summary>
    /// Remarks (the TableCode column) is set to a fixed value, replacing whatever FillStructFields
    /// left there.
    /// </summary>
    internal static AssignRuleRecord CreateRecord(bool withDefaults = false)
    {
        var record = DbHelper.FillStructFields<AssignRuleRecord>(withDefaults);

        record.Remarks = "MELRILIX00097499";

        return record;
    }

    /// <summary>
    /// Reads at most one row. When no row matches, the record from FillStructFields(false) comes
    /// back unchanged and no error is raised.
    /// </summary>
    internal static AssignRuleRecord FindById(int id)
    {
        var connection = ConnectionFactory.CreateDefaultConnection();
        DbDataReader reader = null;

        var record = DbHelper.FillStructFields<AssignRuleRecord>(false);

        try
        {
            // The finally block closes the reader and connection even if the query or a read
            // throws; the reader may still be null at that point.
            reader = DbHelper.ExecuteReader(DbHelper.BuildSelectById("MELRILIXAssignRule", id), connection, null, true);
            if (reader.Read())
            {
                record.Id = DbHelper.GetValueOrNull<int>(reader, "ID");
                record.Revision = DbHelper.GetValueOrNull<int>(reader, "OpyId");
                record.Priority = DbHelper.GetValueOrNull<int>(reader, "CntId");
                // A NULL text column reads as DBNull, whose ToString is "", so text fields come
                // back as "" rather than null.
                record.Code = reader["DfnId"].ToString();
                record.Kind = reader["FlowStatus"].ToString();
                record.Label = reader["Descr"].ToString();
                record.Description = reader["WfName"].ToString();
                record.Group = reader["Name"].ToString();
                record.LimitValue = DbHelper.GetValueOrNull<int>(reader, "UserReturnStep");
                record.Remarks = reader["TableCode"].ToString();
                record.Owner = reader["ItemCode"].ToString();
                record.Category = reader["ValueCode"].ToString();
                record.ExpiryDays = DbHelper.GetValueOrNull<int>(reader, "LastModified_UserSerNum");
                record.Rank = DbHelper.GetValueOrNull<int>(reader, "LastActionTaken");
                record.Score = DbHelper.GetValueOrNull<int>(reader, "SecondaryFlow");
                record.Threshold = DbHelper.GetValueOrNull<int>(reader, "T_ACL_Group");
                record.Weight = DbHelper.GetValueOrNull<int>(reader, "T_ACL_User");
                record.MaxValue = DbHelper.GetValueOrNull<int>(reader, "T_Group_Cert_Group_or_Individual");
                record.Offset = DbHelper.GetValueOrNull<int>(reader, "SecondaryFlowID");
                record.Span = DbHelper.GetValueOrNull<int>(reader, "T_Group_Cert_Group_or_User");
                record.Cap = DbHelper.GetValueOrNull<int>(reader, "T_Group_Cert_User_Level");
                record.RecordAuditInfo = DbHelper.ReadRecordFromReader(reader);
            }

            return record;
        }
        finally
        {
            DbHelper.CloseReaderAndConnection(connection, reader);
        }
    }

    /// <summary>
    /// filter goes to BuildQuery unchanged. The assignment order below doesn't matter, since
    /// columns are read by name. No rows give an empty list.
    /// </summary>
    internal static List<AssignRuleRecord> ListAll(string filter = "")
    {
        var connection = ConnectionFactory.CreateDefaultConnection();
        DbDataReader reader = null;
        var records = new List<AssignRuleRecord>();

        try
        {
            reader = DbHelper.ExecuteReader(DbHelper.BuildQuery("MELRILIXAssignRule", filter), connection, null, true);

            while (reader.Read())
            {
                var record = DbHelper.FillStructFields<AssignRuleRecord>(false);
                record.Remarks = reader["TableCode"].ToString();
                record.Score = DbHelper.GetValueOrNull<int>(reader, "SecondaryFlow");
                record.Span = DbHelper.GetValueOrNull<int>(reader, "T_Group_Cert_Group_or_User");
                record.LimitValue = DbHelper.GetValueOrNull<int>(reader, "UserReturnStep");
                record.Priority = DbHelper.GetValueOrNull<int>(reader, "CntId");
                record.Category = reader["ValueCode"].ToString();
                record.Code = reader["DfnId"].ToString();
                record.Revision = DbHelper.GetValueOrNull<int>(reader, "OpyId");
                record.MaxValue = DbHelper.GetValueOrNull<int>(reader, "T_Group_Cert_Group_or_Individual");
                record.Rank = DbHelper.GetValueOrNull<int>(reader, "LastActionTaken");
                record.Description = reader["WfName"].ToString();
                record.Label = reader["Descr"].ToString();
                record.Threshold = DbHelper.GetValueOrNull<int>(reader, "T_ACL_Group");
                record.RecordAuditInfo = DbHelper.ReadRecordFromReader(reader);
                record.ExpiryDays = DbHelper.GetValueOrNull<int>(reader, "LastModified_UserSerNum");
                record.Id = DbHelper.GetValueOrNull<int>(reader, "ID");
                record.Owner = reader["ItemCode"].ToString();
                record.Kind = reader["FlowStatus"].ToString();
                record.Group = reader["Name"].ToString();
                record.Cap = DbHelper.GetValueOrNull<int>(reader, "T_Group_Cert_User_Level");
                record.Offset = DbHelper.GetValueOrNull<int>(reader, "SecondaryFlowID");
                record.Weight = DbHelper.GetValueOrNull<int>(reader, "T_ACL_User");
                records.Add(record);
            }

            return records;
        }
        finally
        {
            DbHelper.CloseReaderAndConnection(connection, reader);
        }
    }

    /// <summary>
    /// Cuts each text to its parameter size in AddColumnParameters. Code, Kind, Group and Remarks
    /// go to 1 and Description to 20. Label, Owner and Category go to Value(6) = 50, and the audit
    /// names to Value(8) = 100. Change both methods together.
    /// </summary>
    internal static AssignRuleRecord TrimRecord(AssignRuleRecord record)
    {
        record.Code = DbHelper.TruncateString(record.Code, 1);
        record.Remarks = DbHelper.TruncateString(record.Remarks, 1);
        record.RecordAuditInfo.ChangedBy = DbHelper.TruncateString(record.RecordAuditInfo.ChangedBy, IntConstants.Value(8));
        record.Group = DbHelper.TruncateString(record.Group, 1);
        record.Label = DbHelper.TruncateString(record.Label, IntConstants.Value(6));
        record.RecordAuditInfo.CreatedBy = DbHelper.TruncateString(record.RecordAuditInfo.CreatedBy, IntConstants.Value(8));
        record.Kind = DbHelper.TruncateString(record.Kind, 1);
        record.Owner = DbHelper.TruncateString(record.Owner, IntConstants.Value(6));
        record.Category = DbHelper.TruncateString(record.Category, IntConstants.Value(6));
        record.Description = DbHelper.TruncateString(record.Description, 20);

        return record;
    }

    /// <summary>
    /// Integer columns are sent as Decimal with size 15. Sizes are given because the Prepare
    /// methods call command.Prepare. SetParameterValues looks each parameter up by name, so the
    /// names here must match the names there. mode is passed on to DbHelper.AddParameters: 2 for
    /// insert, 3 for update.
    /// </summary>
    internal static void AddColumnParameters(DbCommand command, int mode)
    {
        command.Parameters.Add(DbHelper.CreateParameter("@CntId", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@ValueCode", DbType.String, IntConstants.Value(6)));
        command.Parameters.Add(DbHelper.CreateParameter("@UserReturnStep", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@LastActionTaken", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@ID", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@SecondaryFlowID", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@T_Group_Cert_Group_or_User", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@T_Group_Cert_User_Level", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@LastModified_UserSerNum", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@FlowStatus", DbType.String, 1));
        command.Parameters.Add(DbHelper.CreateParameter("@Name", DbType.String, 1));
        command.Parameters.Add(DbHelper.CreateParameter("@Descr", DbType.String, IntConstants.Value(6)));
        command.Parameters.Add(DbHelper.CreateParameter("@WfName", DbType.String, 20));
        command.Parameters.Add(DbHelper.CreateParameter("@TableCode", DbType.String, 1));
        command.Parameters.Add(DbHelper.CreateParameter("@ItemCode", DbType.String, IntConstants.Value(6)));
        command.Parameters.Add(DbHelper.CreateParameter("@SecondaryFlow", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@OpyId", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@DfnId", DbType.String, 1));
        command.Parameters.Add(DbHelper.CreateParameter("@T_ACL_Group", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@T_ACL_User", DbType.Decimal, 15));
        command.Parameters.Add(DbHelper.CreateParameter("@T_Group_Cert_Group_or_Individual", DbType.Decimal, 15));

        DbHelper.AddParameters(command, mode);
    }

    internal static void SetParameterValues(AssignRuleRecord record, DbCommand command, int mode)
    {
        if (mode == 2 && record.Id == -1)
            record.Id = DatabaseContext.GetInstance(true).IncrementCounter("MELRILIXAssignRule", "");

        command.Parameters["@ID"].Value = DbHelper.NullableIntToDbValue(record.Id);
        command.Parameters["@CntId"].Value = DbHelper.NullableIntToDbValue(record.Priority);
        command.Parameters["@ValueCode"].Value = DbHelper.StringToDbValue(record.Category);
        command.Parameters["@UserReturnStep"].Value = DbHelper.NullableIntToDbValue(record.LimitValue);
        command.Parameters["@FlowStatus"].Value = DbHelper.StringToDbValue(record.Kind);
        command.Parameters["@Name"].Value = DbHelper.StringToDbValue(record.Group);
        command.Parameters["@Descr"].Value = DbHelper.StringToDbValue(record.Label);
        command.Parameters["@WfName"].Value = DbHelper.StringToDbValue(record.Description);
        command.Parameters["@TableCode"].Value = DbHelper.StringToDbValue(record.Remarks);
        command.Parameters["@ItemCode"].Value = DbHelper.StringToDbValue(record.Owner);
        command.Parameters["@SecondaryFlow"].Value = DbHelper.NullableIntToDbValue(record.Score);
        // @OpyId always gets the tenant id, whatever Revision holds.
        command.Parameters["@OpyId"].Value = DbHelper.NullableIntToDbValue(DbHelper.GetTenantId());
        command.Parameters["@DfnId"].Value = DbHelper.StringToDbValue(record.Code);
        command.Parameters["@LastModified_UserSerNum"].Value = DbHelper.NullableIntToDbValue(record.ExpiryDays);
        command.Parameters["@T_ACL_Group"].Value = DbHelper.NullableIntToDbValue(record.Threshold);
        command.Parameters["@T_ACL_User"].Value = DbHelper.NullableIntToDbValue(record.Weight);
        command.Parameters["@T_Group_Cert_Group_or_Individual"].Value = DbHelper.NullableIntToDbValue(record.MaxValue);

        command.Parameters["@LastActionTaken"].Value = DbHelper.NullableIntToDbValue(record.Rank);
        command.Parameters["@SecondaryFlowID"].Value = DbHelper.NullableIntToDbValue(record.Offset);
        command.Parameters["@T_Group_Cert_Group_or_User"].Value = DbHelper.NullableIntToDbValue(record.Span);
        command.Parameters["@T_Group_Cert_User_Level"].Value = DbHelper.NullableIntToDbValue(record.Cap);

        DbHelper.AddParameterValues(command, mode);
    }

    internal static int Insert(AssignRuleRecord record)
    {
        return InsertInTransaction(record, null, null);
    }

    /// <summary>
    /// Trims first so every value fits its column, then draws a counter Id when Id is -1.
    /// </summary>
    internal static int InsertInTransaction(AssignRuleRecord record, DbConnection connection, DbTransaction transaction)
    {
        record = TrimRecord(record);

        if (record.Id == -1)
            record.Id = DatabaseContext.GetInstance(true).IncrementCounter("MELRILIXAssignRule", "");

        // The values must follow the procedure's argument order. Placeholders written in quotes
        // take EscapeQuotes output. {12} is the current Unix time in seconds.
        string sql = "EXEC spMELRILIXRecordInsertUpdate 'MELRILIXAssignRule', {0}, {1}, {2}, {3}, '{4}', {5}, {6}, '{7}', {8}, '{9}', {10}, {11}, {12}, {13}, {14}, {15}, {16}, {17}, {18}, {19}, {20}, {21}, {22}";
        object[] values = {record.Id, record.Revision, record.Priority, DbHelper.QuoteOrNull(record.Code), EscapeQuotes(record.Kind), DbHelper.QuoteOrNull(record.Label), DbHelper.QuoteOrNull(record.Description), EscapeQuotes(record.Group), DbHelper.NullableIntToString(record.LimitValue), EscapeQuotes(record.Remarks), DbHelper.QuoteOrNull(record.Owner), DbHelper.QuoteOrNull(record.Category), UnixTime.UnixSecondsNow(), DbHelper.GetNullText(), DbHelper.NullableIntToString(record.ExpiryDays), DbHelper.NullableIntToString(record.Rank), DbHelper.NullableIntToString(record.Score), DbHelper.NullableIntToString(record.Threshold), DbHelper.NullableIntToString(record.Weight), DbHelper.NullableIntToString(record.MaxValue), DbHelper.NullableIntToString(record.Offset), DbHelper.NullableIntToString(record.Span), DbHelper.NullableIntToString(record.Cap)};

        // Any other row count gives -1, although a counter Id may already have been drawn.
        if (DbHelper.ExecuteNonQuery(string.Format(sql, values), connection, transaction) == 1)
            return record.Id;
        return -1;
    }

    /// <summary>
    /// Opens the connection itself, so the connection must be passed in closed; the caller closes
    /// it and disposes the command. The EXEC binds arguments by position, so the parameter order in
    /// this text sets the procedure arguments, not the order of Add.
    /// </summary>
    internal static DbCommand PrepareInsertCommand(DbConnection connection)
    {
        DbCommand command = DbHelper.CreateCommand("EXEC spMELRILIXRecordInsertUpdate 'MELRILIXAssignRule', @ID output, @OpyId, @CntId, @DfnId, @Name, @Descr, @WfName, @TableCode, @ItemCode, @ValueCode, @DOMID, @SesID, @LastModified_UserSerNum, @LastActionTaken, @SecondaryFlow, @T_ACL_Group, @T_ACL_User, @T_Group_Cert_Group_or_Individual, @SecondaryFlowID, @T_Group_Cert_Group_or_User, @FlowStatus, @T_Group_Cert_User_Level, @UserReturnStep", connection);

        AddColumnParameters(command, 2);

        connection.Open();
        command.Prepare();

        return command;
    }

    internal static bool Update(AssignRuleRecord record)
    {
        return UpdateInTransaction(record, null, null);
    }

    /// <summary>
    /// Writes only the columns listed. CntId, UserReturnStep and the other numeric columns keep
    /// their stored values, whereas the prepared update sets them all.
    /// </summary>
    internal static bool UpdateInTransaction(AssignRuleRecord record, DbConnection connection, DbTransaction transaction)
    {
        record = TrimRecord(record);

        // Placeholder numbers follow the values array: {10} is record.Id in the WHERE clause and
        // {11} is the tenant id.
        string sql = @"UPDATE MELRILIXAssignRule  SET DfnId = {0}, FlowStatus = '{1}', Descr = {2}, WfName = {3}, 
Name = '{4}', TableCode = '{5}', ItemCode = {6}, ValueCode = {7}, 
DOMID = {8}, SesID = {9}, OpyId = {11}
WHERE ID = {10}";
        object[] values = {DbHelper.QuoteOrNull(record.Code), EscapeQuotes(record.Kind), DbHelper.QuoteOrNull(record.Label), DbHelper.QuoteOrNull(record.Description), EscapeQuotes(record.Group), EscapeQuotes(record.Remarks), DbHelper.QuoteOrNull(record.Owner), DbHelper.QuoteOrNull(record.Category), UnixTime.UnixSecondsNow(), DbHelper.GetNullText(), record.Id, DbHelper.GetTenantId()};

        // True only when exactly one row changed; an Id with no row gives false.
        return (DbHelper.ExecuteNonQuery(string.Format(sql, values), connection, transaction) == 1);
    }

    /// <summary>
    /// As with PrepareInsertCommand, the connection must arrive closed and remains the caller's to
    /// close.
    /// </summary>
    internal static DbCommand PrepareUpdateCommand(DbConnection connection)
    {
        DbCommand command = DbHelper.CreateCommand("UPDATE MELRILIXAssignRule  SET DfnId = @DfnId, Name = @Name, Descr = @Descr, WfName = @WfName, OpyId = @OpyId, CntId = @CntId, TableCode = @TableCode, ItemCode = @ItemCode, ValueCode = @ValueCode, FlowStatus = @FlowStatus, UserReturnStep = @UserReturnStep, LastActionTaken = @LastActionTaken, SecondaryFlow = @SecondaryFlow, T_ACL_Group = @T_ACL_Group, T_ACL_User = @T_ACL_User, T_Group_Cert_Group_or_Individual = @T_Group_Cert_Group_or_Individual, SecondaryFlowID = @SecondaryFlowID, T_Group_Cert_Group_or_User = @T_Group_Cert_Group_or_User, T_Group_Cert_User_Level = @T_Group_Cert_User_Level, LastModified_UserSerNum = @LastModified_UserSerNum, LastModified = @LastModified WHERE ID = @ID", connection);

        AddColumnParameters(command, 3);

        connection.Open();
        command.Prepare();

        return command;
    }

    internal static bool Delete(int id)
    {
        // Value(29) is -1, so only a count of -1 gives false. Deleting 0 rows still gives true.
        return DbHelper.ExecuteNonQuery(string.Format(@"DELETE FROM MELRILIXAssignRule 
 WHERE ID={0}", id), null, null) != IntConstants.Value(29);
    }

    internal static bool Exists(int contentId, int ruleContentId, string workflowName)
    {
        var connection = ConnectionFactory.CreateDefaultConnection();
        DbDataReader reader = null;

        try
        {
            // The join makes cnt.CntId equal tar.CntID. A row therefore matches when its CntID
            // equals either contentId or ruleContentId, and its WfName equals workflowName.
            reader = DbHelper.ExecuteReader(string.Format(@"SELECT cnt.DfnId, cnt.CntId FROM MELRILIXAssignRule tar
                                                INNER JOIN MELRILIXContent cnt ON cnt.CntID = tar.CntID
                                                WHERE tar.WfName = '{2}'
                                                AND tar.FlowStatus IN('S', 'M', 'A') 
                                                  AND((cnt.CntId = '{0}') OR (tar.CntID = '{1}'))", contentId, ruleContentId, EscapeQuotes(workflowName)), connection, null, true);

            // True when at least one such rule exists; no rows are read.
            return reader.HasRows;
        }
        finally
        {
            DbHelper.CloseReaderAndConnection(connection, reader);
        }
    }

    internal static string GetJoinedValues(int contentId, string workflowName)
    {
        var connection = ConnectionFactory.CreateDefaultConnection();
        DbDataReader reader = null;

        try
        {
            // Each FlowStatus is followed by ':'. Rows S and M give "S:M:", and no rows give "".
            reader = DbHelper.ExecuteReader(string.Format(@"SELECT cnt.DfnId, cnt.CntId, tar.FlowStatus FROM MELRILIXAssignRule tar
                                                INNER JOIN MELRILIXContent cnt ON cnt.CntID = tar.CntID
                                                WHERE tar.WfName = '{1}'
                                                AND tar.FlowStatus IN('S', 'M', 'A') 
                                                  AND((cnt.CntId = '{0}') OR (tar.CntID = '{0}'))", contentId, EscapeQuotes(workflowName)), connection, null, true);

            string joined = "";
            while (reader.Read())
            {
                joined = joined + DbHelper.GetValueOrNull<string>(reader, "FlowStatus") + ":";
            }

            joined = joined.Trim().TrimEnd((char)IntConstants.Value(30));
            return joined;
        }
        finally
        {
            DbHelper.CloseReaderAndConnection(connection, reader);
        }
    }


    /// <summary>
    /// IDs come back as strings, in the order the reader returns them; the list is empty when
    /// nothing matches.
    /// </summary>
    internal static List<string> GetIdList(int contentId, string workflowName)
    {
        var connection = ConnectionFactory.CreateDefaultConnection();
        DbDataReader reader = null;

        List<string> ids = new List<string>();

        try
        {
            reader = DbHelper.ExecuteReader(string.Format(@"SELECT tar.ID FROM MELRILIXAssignRule tar
                                                INNER JOIN MELRILIXContent cnt ON cnt.CntID = tar.CntID
                                                WHERE tar.WfName = '{1}'
                                                AND tar.FlowStatus IN('S', 'M', 'A') 
                                                  AND((cnt.CntId = '{0}') OR (tar.CntID = '{0}'))", contentId, EscapeQuotes(workflowName)), connection, null, true);

            while (reader.Read())
            {
                ids.Add(DbHelper.GetValueOrNull<int>(reader, "ID").ToString());
            }

            return ids;
        }
        finally
        {
            DbHelper.CloseReaderAndConnection(connection, reader);
        }
    }

    internal static bool IsInIdList(int id, int contentId, string workflowName)
    {
        // Runs the query on every call. An id of 7 matches the entry "7".
        return GetIdList(contentId, workflowName).IndexOf(id.ToString()) != -1;
    }

    /// <summary>
    /// Unlike TextUtil.EscapeSqlQuotes, this keeps null. string.Format prints null as nothing, so
    /// '{n}' then becomes ''.
    /// </summary>
    private static string EscapeQuotes(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
