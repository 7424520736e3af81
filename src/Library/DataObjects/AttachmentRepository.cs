/*
 * Reads, writes and queries rows of the THDAttachment table on top of DbHelper's helpers. The
 * AttachmentRecord struct holds one row in memory. LoadById fills it from a data reader, while
 * Save and Update trim it and run SQL text built from resource-string fragments and escaped
 * values, optionally inside the caller's connection and transaction. A second write path uses
 * prepared commands: CreateInsertCommand or CreateUpdateCommand registers the parameters, prepares
 * the command and opens the connection, then SetParameterValues fills the values for each record.
 * Struct fields are stored under column names that differ from their own, so LoadById and every
 * writer must use the same field-to-column pairs.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

/// <summary>
/// DataObject class for Table: THDAttachment
///
/// </summary>
internal sealed class AttachmentRepository : DbHelper
{

    #region Table Specific

	// THDAttachment
    internal const string TableName = "THDAttachment";
    /// <summary>
    /// A mutable static field, shared by every caller in the process.
    /// </summary>
    internal static bool IsEnabled = true;
	internal const string ReadFlag = "R";


    #endregion

    #region Structure

    /// <summary>
    /// Structure for Table: THDAttachment
    /// </summary>
    internal struct AttachmentRecord
    {
        /// <summary>
        /// LoadById never sets this field, so it keeps whatever CreateRecord gave it.
        /// </summary>
        internal DbHelper.OptionsRecord DOStatus;
        internal int Id;
        internal int DisplayOrder;
        internal string Name;
        internal string Category;
        internal string Path;
        internal long Length;
        internal string Owner;
        internal string Extension;
        internal string Description;
        internal string Author;
        internal string Remarks;
        internal int Version;
        /// <summary>
        /// Record Audit Info
        /// </summary>
        internal DbHelper.EmailRecord RecordAuditInfo;
    }

    #endregion

    #region Retrieving

    /// <summary>
    /// DbHelper's FillStructFields builds the instance, and the flag is passed straight through to
    /// it. LoadById passes false, so a record that is not found comes back in that state.
    /// </summary>
    internal static AttachmentRecord CreateRecord(bool initialize = false)
    {
        return FillStructFields<AttachmentRecord>(initialize);
    }

	/// <summary>
    /// Create the structure from the DB. Returns an empty structure if not found.
    /// </summary>
    /// <param name="id">LN_Attachment</param>
    /// <returns>Structure AttachmentRepository.AttachmentRecord</returns>
    internal static AttachmentRecord LoadById(int id)
    {

        #region Variables

        // The connection is created here but closed only in the finally block, so it is released
        // even when the query or a column read throws.
        System.Data.Common.DbConnection dbConnection = ConnectionFactory.CreateDefaultConnection();
		System.Data.Common.DbDataReader dbReader = null;
		AttachmentRecord returnDO = CreateRecord( false );
		#endregion
        try
        {

            #region Setup dbReader

            // The select text comes from a resource format that BuildSelectById completes with the
            // id. The trailing true is passed to ExecuteReader unchanged.
            dbReader = ExecuteReader( BuildSelectById(ResourceStrings.GetString(85536), id), dbConnection, null, true);
            #endregion

            // Only the first row is read. If no row matches, the record from CreateRecord is
            // returned unchanged.
            if(dbReader.Read() == true)
            {
                returnDO.Id = GetValueOrNull<int>(dbReader, "LN_Attachment");
                // Text columns use ToString on the reader value. A database NULL comes back as
                // DBNull, whose ToString is an empty string, so these fields end up empty rather
                // than null.
                returnDO.Owner = dbReader[ "AL_FileName" ].ToString();
                returnDO.Author = dbReader[ "AL_FileType" ].ToString();
                returnDO.Version = GetValueOrNull<int>(dbReader, "RF_EmailReceiverDetail");
                returnDO.Path = dbReader[ "AL_Description" ].ToString();
                returnDO.Extension = dbReader[ "AL_FilePathTemp" ].ToString();
                returnDO.Name = dbReader[ "AL_Folder" ].ToString();
                returnDO.Length = GetValueOrNull<long>(dbReader, "LN_FileSize");
                returnDO.Remarks = dbReader[ "AL_Path" ].ToString();
                returnDO.Category = dbReader[ "AL_URL" ].ToString();
                returnDO.DisplayOrder = GetValueOrNull<int>(dbReader, "LN_AttachmentTypeLK");
                returnDO.Description = dbReader[ "AL_URLPathTemp" ].ToString();
                // The audit fields come from the same reader row, so this call must run before the
                // reader is closed.
                returnDO.RecordAuditInfo = ReadRecordFromReader(dbReader);
			}
        }
        finally
        {
            CloseReaderAndConnection(dbConnection, dbReader);
        }
        return returnDO;
    }
	#endregion

    #region Sanitization

    /// <summary>
    /// Shortens text fields to their column limits before the text-SQL writers use them. Each limit
    /// here must match the size given to the same column in AddColumnParameters. For example, Path
    /// goes to AL_Description, and both use IntConstants.Value(99). The struct is a copy, so the
    /// caller sees the result only through the return value.
    /// </summary>
    internal static AttachmentRecord TrimFields(AttachmentRecord returnDO)
    {
        returnDO.Name = TruncateString(returnDO.Name, 1);
        returnDO.Category = TruncateString(returnDO.Category, 1);
        returnDO.Path = TruncateString(returnDO.Path, IntConstants.Value(99));
        returnDO.Extension = TruncateString(returnDO.Extension, IntConstants.Value(31));
        returnDO.Description = TruncateString(returnDO.Description, 1);
        returnDO.Author = TruncateString(returnDO.Author, IntConstants.Value(6));
        returnDO.Remarks = TruncateString(returnDO.Remarks, IntConstants.Value(6));
        returnDO.Owner = TruncateString(returnDO.Owner, IntConstants.Value(6));
        // Both audit user names are capped at 15 characters.
        returnDO.RecordAuditInfo.CreatedBy = TruncateString(returnDO.RecordAuditInfo.CreatedBy, 15);
        returnDO.RecordAuditInfo.ChangedBy = TruncateString(returnDO.RecordAuditInfo.ChangedBy, 15);
        return returnDO;
    }

    private static string EscapeSqlText(string value)
    {
        // Doubles each single quote, so O'Brien becomes O''Brien and stays inside a quoted SQL
        // literal. Null passes through as null.
        return value == null ? null : value.Replace("'", "''");
    }
	#endregion

	#region Save
    /// <summary>
    /// Registers one typed parameter per column, with the same size limits that TrimFields applies.
    /// AddParameters then adds the audit parameters for the given save type. The insert path passes
    /// 2 and the update path passes 3.
    /// </summary>
    internal static void AddColumnParameters(System.Data.Common.DbCommand dbCommand, int iSaveType)
    {
        dbCommand.Parameters.Add(CreateParameter("@LN_Attachment", DbType.Int32, 15));
        dbCommand.Parameters.Add(CreateParameter("@LN_AttachmentTypeLK", DbType.Int32, 15));
        dbCommand.Parameters.Add(CreateParameter("@AL_Description", DbType.String, IntConstants.Value(99)));
        dbCommand.Parameters.Add(CreateParameter("@AL_FileName", DbType.String, IntConstants.Value(6)));
        dbCommand.Parameters.Add(CreateParameter("@AL_FileType", DbType.String, IntConstants.Value(6)));
        dbCommand.Parameters.Add(CreateParameter("@LN_FileSize", DbType.Int32, 15));
        dbCommand.Parameters.Add(CreateParameter("@AL_Folder", DbType.String, 1));
        dbCommand.Parameters.Add(CreateParameter("@AL_Path", DbType.String, IntConstants.Value(6)));
        dbCommand.Parameters.Add(CreateParameter("@AL_FilePathTemp", DbType.String, IntConstants.Value(31)));
        dbCommand.Parameters.Add(CreateParameter("@AL_URL", DbType.String, 1));
        dbCommand.Parameters.Add(CreateParameter("@AL_URLPathTemp", DbType.String, 1));
        dbCommand.Parameters.Add(CreateParameter("@RF_EmailReceiverDetail", DbType.Int32, 15));
        AddParameters(dbCommand, iSaveType);
    }

    /// <summary>
    /// This method does not call TrimFields, so values longer than the parameter sizes reach the
    /// command untrimmed.
    /// </summary>
    internal static void SetParameterValues(AttachmentRecord returnDO, System.Data.Common.DbCommand dcmd, int iSaveType)
    {
        // Only an insert (save type 2) with no id yet draws a new id from the counter. The record
        // is a copy, so the new id goes into the parameter but the caller's record keeps its old
        // id.
        if (iSaveType == 2 && returnDO.Id <= 0)
            returnDO.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(94795), "");

        dcmd.Parameters["@LN_Attachment"].Value = NullableIntToDbValue(returnDO.Id);
        // The type column gets the tenant id from GetTenantId, not the record's DisplayOrder.
        dcmd.Parameters["@LN_AttachmentTypeLK"].Value = NullableIntToDbValue(GetTenantId());
        dcmd.Parameters["@AL_Description"].Value = StringToDbValue(returnDO.Path);
        dcmd.Parameters["@AL_FileName"].Value = StringToDbValue(returnDO.Owner);
        dcmd.Parameters["@AL_FileType"].Value = StringToDbValue(returnDO.Author);
        dcmd.Parameters["@LN_FileSize"].Value = NullableLongToDbValue(returnDO.Length);
        dcmd.Parameters["@AL_Folder"].Value = StringToDbValue(returnDO.Name);
        dcmd.Parameters["@AL_Path"].Value = StringToDbValue(returnDO.Remarks);
        dcmd.Parameters["@AL_FilePathTemp"].Value = StringToDbValue(returnDO.Extension);
        dcmd.Parameters["@AL_URL"].Value = StringToDbValue(returnDO.Category);
        dcmd.Parameters["@AL_URLPathTemp"].Value = StringToDbValue(returnDO.Description);
        dcmd.Parameters["@RF_EmailReceiverDetail"].Value = NullableIntToDbValue(returnDO.Version);
        AddParameterValues(dcmd, iSaveType);
    }

    /// <summary>
    /// </summary>
    /// <param name="DO">Structure AttachmentRepository.AttachmentRecord</param>
    /// <returns>Returns the attachment number.  Returns -1 if the record was not written to the DB.</returns>
    internal static int Save(AttachmentRecord DO)
    {
        // Passing null connection and transaction leaves it to ExecuteNonQuery to pick the
        // connection.
        return SaveInTransaction( DO, null, null);
    }

    internal static int SaveInTransaction(AttachmentRecord returnDO, System.Data.Common.DbConnection DbConnection, System.Data.Common.DbTransaction DbTransaction)
    {
        // Trimming comes first, so every escaped or quoted value already fits its column.
        returnDO = TrimFields(returnDO);

        // Any id of zero or less is replaced by a new counter value before the SQL is built. That
        // new id is what the method returns.
        if (returnDO.Id <= 0)
            returnDO.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(93192), "");

        //Build the SQL statement
        string CmdStr = ResourceStrings.GetString(93205) + Environment.NewLine;
        CmdStr += ResourceStrings.GetString(93957);
        // The same resource format is used again below for the Path and Length pair. Its two
        // placeholders are filled in the order shown.
        CmdStr += string.Format(ResourceStrings.GetString(93983), returnDO.Id, GetTenantId());
        // Some fields are escaped and appended bare, while others go through QuoteOrNull. The
        // fragments around each value supply any quotes, so the fragment order must stay in step
        // with the values.
        CmdStr += ResourceStrings.GetString(93970) + EscapeSqlText(returnDO.Name);
        CmdStr += ResourceStrings.GetString(93992) + EscapeSqlText(returnDO.Category);
        CmdStr += ResourceStrings.GetString(94012);
        CmdStr += string.Format(ResourceStrings.GetString(93983), QuoteOrNull(returnDO.Path), returnDO.Length);
        CmdStr += ResourceStrings.GetString(93970) + EscapeSqlText(returnDO.Owner);
        CmdStr += ResourceStrings.GetString(94012) + QuoteOrNull(returnDO.Extension);
        CmdStr += ResourceStrings.GetString(94003) + EscapeSqlText(returnDO.Description);
        CmdStr += ResourceStrings.GetString(94012) + QuoteOrNull(returnDO.Author);
        CmdStr += ResourceStrings.GetString(94047) + QuoteOrNull(returnDO.Remarks);
        CmdStr += ResourceStrings.GetString(94047);
        // The audit part records the current Unix time in seconds, the text from GetNullText and
        // the record's row version.
        CmdStr += string.Format(ResourceStrings.GetString(94057), UnixTime.UnixSecondsNow(), GetNullText(), FormatNullableDouble(returnDO.RecordAuditInfo.RowVersion));
        CmdStr += string.Format(ResourceStrings.GetString(94069), returnDO.Version);
        CmdStr += ResourceStrings.GetString(93839);
        // Success means exactly one row was written. Any other count, including 0, returns -1.
        if (ExecuteNonQuery(CmdStr, DbConnection, DbTransaction) == 1)
        {
            return returnDO.Id;
        }
        return -1;
    }

    internal static System.Data.Common.DbCommand CreateInsertCommand(System.Data.Common.DbConnection dbConnection)
    {
        // Lists every column that AddColumnParameters registers, plus the three audit columns that
        // AddParameters is expected to supply.
        System.Data.Common.DbCommand dbCommand = CreateCommand("INSERT INTO THDAttachment (" + Environment.NewLine + "LN_Attachment,LN_AttachmentTypeLK,AL_Description,AL_FileName,AL_FileType,LN_FileSize,AL_Folder,AL_Path,AL_FilePathTemp,AL_URL,AL_URLPathTemp,RF_EmailReceiverDetail,CD_UserWriting,CD_UserResponsible,DR_RecordAudit) VALUES (@LN_Attachment,@LN_AttachmentTypeLK,@AL_Description,@AL_FileName,@AL_FileType,@LN_FileSize,@AL_Folder,@AL_Path,@AL_FilePathTemp,@AL_URL,@AL_URLPathTemp,@RF_EmailReceiverDetail,@CD_UserWriting,@CD_UserResponsible,@DR_RecordAudit)",dbConnection);

        AddColumnParameters(dbCommand, 2);
        // The connection is opened here, so the caller must pass one that is not already open.
        // Prepare needs an open connection and the parameters added just above.
        dbConnection.Open();
        dbCommand.Prepare();
        return dbCommand;
    }
	#endregion

	#region Update
    internal static bool Update(AttachmentRecord DO)
    {
        return UpdateInTransaction( DO, null, null);
    }

    /// <summary>
    /// Unlike SaveInTransaction, this never assigns an id. The WHERE fragments match on the
    /// record's id and the current tenant.
    /// </summary>
    internal static bool UpdateInTransaction(AttachmentRecord returnDO, System.Data.Common.DbConnection DbConnection, System.Data.Common.DbTransaction DbTransaction)
    {
        returnDO = TrimFields(returnDO);

        //Build the SQL statement
        string CmdStr = ResourceStrings.GetString(92709) + EscapeSqlText(returnDO.Name);
        CmdStr += ResourceStrings.GetString(92784);
        CmdStr += string.Format(ResourceStrings.GetString(91532), EscapeSqlText(returnDO.Category), QuoteOrNull(returnDO.Path), returnDO.Length);
        CmdStr += ResourceStrings.GetString(91572) + EscapeSqlText(returnDO.Owner);
        CmdStr += ResourceStrings.GetString(91587) + QuoteOrNull(returnDO.Extension);
        CmdStr += ResourceStrings.GetString(91602) + EscapeSqlText(returnDO.Description);
        CmdStr += ResourceStrings.GetString(91619) + QuoteOrNull(returnDO.Author);
        CmdStr += ResourceStrings.GetString(91705) + QuoteOrNull(returnDO.Remarks);
        CmdStr += ResourceStrings.GetString(91724);
        // Unlike the insert, the null text from GetNullText is wrapped in QuoteOrNull here.
        CmdStr += string.Format(ResourceStrings.GetString(91721), UnixTime.UnixSecondsNow(), QuoteOrNull(GetNullText()), FormatNullableDouble(returnDO.RecordAuditInfo.RowVersion));
        CmdStr += string.Format(ResourceStrings.GetString(91760), returnDO.Version);
        CmdStr += string.Format(ResourceStrings.GetString(90515), returnDO.Id);
        CmdStr += string.Format(ResourceStrings.GetString(90586), GetTenantId());


        // Returns true when at least one row changed, and false when no row matched the id and
        // tenant.
        return ExecuteNonQuery(CmdStr, DbConnection, DbTransaction) >= 1;
    }

    internal static System.Data.Common.DbCommand CreateUpdateCommand(System.Data.Common.DbConnection dbConnection)
    {
        // Matches on LN_Attachment alone, with no tenant filter, and does not set
        // LN_AttachmentTypeLK or RF_EmailReceiverDetail.
        System.Data.Common.DbCommand dbCommand = CreateCommand("UPDATE THDAttachment SET  THDAttachment.AL_Description=@AL_Description ,THDAttachment.AL_FileName=@AL_FileName ,THDAttachment.AL_FileType=@AL_FileType ,THDAttachment.LN_FileSize=@LN_FileSize ,THDAttachment.AL_Folder=@AL_Folder ,THDAttachment.AL_Path=@AL_Path ,THDAttachment.AL_FilePathTemp=@AL_FilePathTemp ,THDAttachment.AL_URL=@AL_URL ,THDAttachment.AL_URLPathTemp=@AL_URLPathTemp ,THDAttachment.CD_UserWriting=@CD_UserWriting ,THDAttachment.CD_UserResponsible=@CD_UserResponsible ,THDAttachment.DR_RecordAudit=@DR_RecordAudit WHERE THDAttachment.LN_Attachment=@LN_Attachment;",dbConnection);


        // Type 3 is passed so that AddParameters adds the audit parameters for an update.
        AddColumnParameters(dbCommand, 3);
        dbConnection.Open();
        dbCommand.Prepare();
        return dbCommand;
    }
	#endregion

	#region Query

    /// <summary>
    /// Counts rows, limited to the current tenant, that match the given name and/or path. When kind
    /// is 3, the row with excludedId is left out, so a record being changed is not counted against
    /// itself.
    /// </summary>
    internal static int CountByFileNameAndPath(int kind, int excludedId, string fileName, string path)
    {
        string strSqlCommand = ResourceStrings.GetString(90914);
        // Only an empty string skips a filter. A null argument still adds the clause, with an
        // empty value, because string.Format writes null as empty.
        if (fileName != "")
            strSqlCommand += string.Format(ResourceStrings.GetString(90760), EscapeSqlText(fileName));
        if (path != "")
            strSqlCommand += string.Format(ResourceStrings.GetString(90800), EscapeSqlText(path));
        strSqlCommand += BuildTenantFilter("");
        if (kind == 3)
            strSqlCommand += string.Format(ResourceStrings.GetString(90841), excludedId);
        return ExecuteScalarInt(strSqlCommand, null);
    }
	#endregion

	#region Utilities

    internal static string BuildFileName(int iId, string strName)
    {
        //take away the file extension
        string sFileExt = Path.GetExtension(strName);
        // Puts the id between the base name and the extension. For example, "report.pdf" with 7
        // gives "report-7.pdf", and "readme" with 3 gives "readme-3". Any directory part of
        // strName is dropped.
        return Path.GetFileNameWithoutExtension(strName) + "-" + iId.ToString() + sFileExt;
    }
	#endregion

}
