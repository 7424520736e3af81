/*
 * Reads and writes rows of an application-parameter table and answers typed lookups of single
 * named parameters. Settings rows travel as SettingsRecord: LoadSettings fills one from a reader
 * by id, NormalizeSettings trims its text fields, and SaveSettingsInTransaction or
 * UpdateSettingsInTransaction build SQL text from resource-string fragments and run it through
 * DbHelper. A second path prepares a reusable DbCommand: CreateInsertCommand or
 * CreateUpdateCommand add the column parameters, and SetParameterValues fills them for each
 * record. Name/value parameters are found by category and name through BuildParameterQuery or
 * BuildValueQuery, mapped back to HdApplicationParametersEnumType by name, and gathered into
 * ApplicationParameters or SmtpSettings. Text values placed into SQL pass through EscapeSqlText or
 * DbHelper.QuoteOrNull.
 */
using System;
using System.Data;

#region Data object definition

/// <summary>
/// Data access object for the help desk application parameters
/// </summary>
///
internal sealed class HelpDeskSettings : DbHelper
{
    // Constants
    internal const  string    ApplicationParamTableName = "TApplicationParam";	// Name of the data table to access
    internal static bool      IsLoggingEnabled2         = true;

    internal const string HelpDeskName   = "HelpDesk";
    internal const string DesktopName    = "Desktop";
    internal const string UserCode       = "U";
    internal const string SolverCode     = "S";
    internal const string ManagerCode    = "M";
    internal const string NoneCode       = "N";
    internal const string RequesterCode  = "R";
    internal const string PriorityCode   = "P";
    internal const string AdminCode      = "A";

    // Field identifiers for set and get methods
    internal enum HdApplicationParametersEnumType : int
    {
        // General parameters
        None = 0,
        /// <summary>
        /// Members are matched to stored rows by exact name: GetParameterName writes a name with
        /// ToString and ParseParameterName reads it back with Enum.Parse. Renaming a member
        /// therefore stops rows stored under the old name from matching. Values are implicit and
        /// sequential from None = 0, so inserting a member shifts every later value, and
        /// LoadSmtpSettings switches on these integer values.
        /// </summary>
        SMTPServerName,
        SMTPServerPort,
        SMTPUseSsl,
        SMTPServerUserName,
        SMTPServerPassword,
        EmailNotification,
        EmailNotificationSubject,
        EmailNotificationBody,
        EmailAddressFrom,
        EmailNotificationNewRequestTemplSubject,
        EmailNotificationNewRequestTempl,
        EmailNotificationNewRequestRecipientRoles,
        EmailNotificationSolverAssignmentTemplSubject,
        EmailNotificationSolverAssignmentTempl,
        EmailNotificationSolverAssignmentRecipientRoles,
        EmailNotificationStatusChangeTemplSubject,
        EmailNotificationStatusChangeTempl,
        EmailNotificationStatusChangeProcessedRecipientRoles,
        EmailNotificationStatusChangeWaitingRecipientRoles,
        EmailNotificationStatusChangeResolvedRecipientRoles,
        EmailNotificationStatusChangeCanceledRecipientRoles,
        EmailNotificationStatusChangeRefusedRecipientRoles,
        EmailNotificationStatusChangeReopenedRecipientRoles,
        EmailNotificationStatusChangeAcceptedRecipientRoles,
        EmailNotificationNoteAdditionTemplSubject,
        EmailNotificationNoteAdditionTempl,
        EmailNotificationNoteAdditionRecipientRoles,
        EmailNotificationRequestDelegationTemplSubject,
        EmailNotificationRequestDelegationTempl,
        EmailNotificationRequestDelegationRecipientRoles,
        EmailNotificationRequestDeputyDelegationTemplSubject,
        EmailNotificationRequestDeputyDelegationTempl,
        EmailNotificationRequestDeputyDelegationRecipientRoles,
        EmailNotificationRequestApprovalRequestTemplSubject,
        EmailNotificationRequestApprovalRequestTempl,
        EmailNotificationRequestApprovalRequestRecipientRoles,
        EmailNotificationRequestApprovalResponseTemplSubject,
        EmailNotificationRequestApprovalResponseTempl,
        EmailNotificationRequestApprovalResponseRecipientRoles,
        EmailNotificationRequestAssignTimeoutTemplSubject,
        EmailNotificationRequestAssignTimeoutTempl,
        EmailNotificationRequestAssignTimeoutRecipientRoles,
        EmailNotificationRequestCloseTimeoutTemplSubject,
        EmailNotificationRequestCloseTimeoutTempl,
        EmailNotificationRequestCloseTimeoutRecipientRoles,
        /// <summary>
        /// Last member that LoadApplicationParameters copies into ApplicationParameters. The
        /// members below have no case in its switch, so rows with those names are read there and
        /// then ignored.
        /// </summary>
        BaseURL,
        // General LDAP parameters
        ADServerName,
        ADServerPort,
        ADBaseDN,
        AuthenticationType,
        // HelpDesk parameters
        EnableUserEvaluation,
        EnableUserRequestCancel,
        EnableUserRequestDelete,
        EnableUserSolutionAcceptance,
        EnableRequestAutoAssignment,
        EnableRequestDelete,
        EnableAutoKBInclude,
        ShowKBRequestsInResolvedOrAcceptedState,
        EnableAutoProcessedState,
        AcceptRequestsByUserEvaluation,
        SolverNewRequestsNavigate,
        EnableUnassignedRequestsEscalation,
        EnableUnresolvedRequestsEscalation,
        EnableSolverChangePriority,
        EnableSolverSolutionAcceptance,
        CalculateWaitingStateTime,
        ShowProductKeys,
        ShowUserInformation,
        ShowComputerInformation,
        ShowAssetsInformation,
        EnableMyAccessibilitySelectionForUsers,
        TimeToSolveUnit,
        Theme,
        SupportPhoneNumber,
        RequiredDateCalculationType,
        EnableRequiredDateChangeForUser,
        EnableRequiredDateChangeForSolver,
        RestrictHelpDeskDataByLocation,
        RestrictSolversSelectionByLocation,
        EnableMainCategorySelection,
        MainCategorySelectionTitle,
        ExpandRequestCategoryTree,
        ShowIdInCategorySelection,
        ShowDescriptionInCategorySelection,
        ShowRemarksInCategorySelection,
        DatabaseType,
        EmailNotificationNewRequestSolverGroupOnly,
        EmailNotificationNewRequestSolverGroupOnly2
    };

    /// <summary>
    /// Command kinds passed as plain int. In this class Kind2 is used by the insert command, where
    /// SetParameterValues generates a missing id, and Kind3 by the update command and by the
    /// category filter in FindIdByNameAndRemarks. Every kind is also forwarded to
    /// DbHelper.AddParameters and DbHelper.AddParameterValues.
    /// </summary>
    internal enum ParameterKind : int
    {
        Kind0 = 0,
        Kind1,
        Kind2,
        Kind3,
        Kind4,
        Kind5,
        Kind6,
        Kind7,
        Kind8,
        Kind9
    };

    // Structure for wrapping all the fields of the class
    internal struct SettingsRecord
    {
        internal DbHelper.OptionsRecord DOStatus;        // the data object status

        /// <summary>
        /// Row key. SaveSettingsInTransaction, and SetParameterValues for Kind2, treat zero or a
        /// negative value as not yet assigned and draw a new one from the counter.
        /// </summary>
        internal int Id;
        internal int ParentId;
        internal int CategoryId;
        internal string Subject;
        internal string Description;
        internal string Summary;
        internal string Remarks;
        internal string Notes;
        internal string Location;
        internal string Reference;
        internal string Owner;
        internal string Contact;

        /// <summary>
        /// Audit block filled by DbHelper.ReadRecordFromReader. NormalizeSettings trims its
        /// CreatedBy and ChangedBy, and the insert and update statements pass its RowVersion
        /// through FormatNullableDouble.
        /// </summary>
        internal DbHelper.EmailRecord RecordAuditInfo;
    }

    /// <summary>
    /// Holds only the server name, port and user name that LoadSmtpSettings returns. It has no
    /// password and no SSL flag; ApplicationParameters carries those.
    /// </summary>
    internal struct SmtpSettings
    {
        internal string SmtpServerName;
        /// <summary>
        /// Declared as short, so the loaders' Convert.ToInt16 throws for text such as "65000",
        /// which is above 32767. That case ends in the default port.
        /// </summary>
        internal short SmtpServerPort;
        internal string SmtpServerUserName;
    }

    /// <summary>
    /// Flat set of mail and notification values filled by LoadApplicationParameters. Each field
    /// starts as an empty string, with port 25 and SSL false, and changes only when a row with the
    /// matching parameter name is read.
    /// </summary>
    internal struct ApplicationParameters
    {
        internal string SmtpServerName;
        internal short SmtpServerPort;
        internal bool SmtpUseSsl;
        internal string SmtpServerUserName;
        internal string SmtpServerPassword;
        internal string EmailNotification2;
        internal string EmailNotificationSubject2;
        internal string EmailNotificationBody2;
        internal string EmailAddressFrom2;
        internal string EmailNotificationNewRequestTemplSubject2;
        internal string EmailNotificationNewRequestTempl2;
        internal string EmailNotificationNewRequestRecipientRoles2;
        internal string EmailNotificationSolverAssignmentTemplSubject2;
        internal string EmailNotificationSolverAssignmentTempl2;
        internal string EmailNotificationSolverAssignmentRecipientRoles2;
        /// <summary>
        /// ReservedOne to ReservedThree are set to empty strings by LoadApplicationParameters, and
        /// no case of its switch writes them.
        /// </summary>
        internal string ReservedOne;
        internal string ReservedTwo;
        internal string ReservedThree;
        internal string EmailNotificationStatusChangeTemplSubject2;
        internal string EmailNotificationStatusChangeTempl2;
        internal string EmailNotificationStatusChangeProcessedRecipientRoles2;
        internal string EmailNotificationStatusChangeWaitingRecipientRoles2;
        internal string EmailNotificationStatusChangeResolvedRecipientRoles2;
        internal string EmailNotificationStatusChangeCanceledRecipientRoles2;
        internal string EmailNotificationStatusChangeRefusedRecipientRoles2;
        internal string EmailNotificationStatusChangeReopenedRecipientRoles2;
        internal string EmailNotificationStatusChangeAcceptedRecipientRoles2;
        internal string EmailNotificationNoteAdditionTemplSubject2;
        internal string EmailNotificationNoteAdditionTempl2;
        internal string EmailNotificationNoteAdditionRecipientRoles2;
        internal string EmailNotificationRequestDelegationTemplSubject2;
        internal string EmailNotificationRequestDelegationTempl2;
        internal string EmailNotificationRequestDelegationRecipientRoles2;
        internal string EmailNotificationRequestDeputyDelegationTemplSubject2;
        internal string EmailNotificationRequestDeputyDelegationTempl2;
        internal string EmailNotificationRequestDeputyDelegationRecipientRoles2;
        internal string EmailNotificationRequestApprovalRequestTemplSubject2;
        internal string EmailNotificationRequestApprovalRequestTempl2;
        internal string EmailNotificationRequestApprovalRequestRecipientRoles2;
        internal string EmailNotificationRequestApprovalResponseTemplSubject2;
        internal string EmailNotificationRequestApprovalResponseTempl2;
        internal string EmailNotificationRequestApprovalResponseRecipientRoles2;
        internal string EmailNotificationRequestAssignTimeoutTemplSubject2;
        internal string EmailNotificationRequestAssignTimeoutTempl2;
        internal string EmailNotificationRequestAssignTimeoutRecipientRoles2;
        internal string EmailNotificationRequestCloseTimeoutTemplSubject2;
        internal string EmailNotificationRequestCloseTimeoutTempl2;
        internal string EmailNotificationRequestCloseTimeoutRecipientRoles2;
        internal string BaseUrl;
    }

    /// <summary>
    ///  Creates a new settings record
    /// </summary>
    /// <param name="initialize">  'true' to fill the record fields with their initial values  </param>
    internal static SettingsRecord CreateSettings(bool initialize = false)
    {
        // The flag is forwarded unchanged to DbHelper.FillStructFields, which builds the struct
        // and decides the starting field values.
        return DbHelper.FillStructFields<SettingsRecord>(initialize);
    }

    // Read Command

    /// <summary>
    ///  Reads a specific row from the TApplicationParam
    /// </summary>
    /// <return>  SettingsRecord containing read data. Use the 'DOStatus' field to make sure if the 
    ///           object has been loaded with data and use the individual fields to get the actual data. </return>
    /// <param name="id">  application parameter ID  </param>
    internal static SettingsRecord LoadSettings(int id)
    {
        // The connection and reader are opened here and closed together in the finally block
        // below, so the caller never handles them.
        System.Data.Common.DbConnection sqlConn = ConnectionFactory.CreateDefaultConnection();
        System.Data.Common.DbDataReader    sqlReadCmd = null;

        // Starts from a record built with initialize false. If no row matches id, the caller gets
        // those starting values back unchanged.
        SettingsRecord record = CreateSettings(false);

        try
        {
            // The select is built by DbHelper.BuildSelectById, and only the first returned row is
            // read. The trailing true is passed through to DbHelper.ExecuteReader as is.
            sqlReadCmd = DbHelper.ExecuteReader(DbHelper.BuildSelectById(ResourceStrings.GetString(87165), id), sqlConn, null, true);
            if (sqlReadCmd.Read())
            {
                // Integer columns go through DbHelper.GetValueOrNull. Text columns use the reader
                // indexer and ToString, so a DBNull column becomes an empty string, not null.
                record.Id = DbHelper.GetValueOrNull<int>(sqlReadCmd, ResourceStrings.GetString(88003));
                record.ParentId = DbHelper.GetValueOrNull<int>(sqlReadCmd, ResourceStrings.GetString(84102));
                record.CategoryId = DbHelper.GetValueOrNull<int>(sqlReadCmd, ResourceStrings.GetString(84467));
                record.Subject = sqlReadCmd[ResourceStrings.GetString(84155)].ToString();
                record.Description = sqlReadCmd[ResourceStrings.GetString(84252)].ToString();
                record.Summary = sqlReadCmd[ResourceStrings.GetString(84273)].ToString();
                record.Remarks = sqlReadCmd[ResourceStrings.GetString(84270)].ToString();
                record.Notes = sqlReadCmd[ResourceStrings.GetString(84343)].ToString();
                record.Location = sqlReadCmd[ResourceStrings.GetString(84146)].ToString();
                record.Reference = sqlReadCmd[ResourceStrings.GetString(84424)].ToString();
                record.Owner = sqlReadCmd[ResourceStrings.GetString(84285)].ToString();
                record.Contact = sqlReadCmd[ResourceStrings.GetString(84457)].ToString();
                record.RecordAuditInfo = DbHelper.ReadRecordFromReader(sqlReadCmd);	// mapped to Set of fields Type common audit fields
            }
        }
        finally
        {
            // Also runs when ExecuteReader throws. In that case sqlReadCmd is still null when it
            // is passed in.
            DbHelper.CloseReaderAndConnection(sqlConn, sqlReadCmd);
        }

        return record;
    }

    // Method to cut fields to their column lengths

    /// <summary>
    ///  Performs necessary adjustments to the SettingsRecord fields
    /// </summary>
    /// <param name="record">  SettingsRecord to adjust fields  </param>
    internal static SettingsRecord NormalizeSettings(SettingsRecord record)
    {
        // Each text field is cut to a fixed limit, either a literal (1, 15) or an
        // IntConstants.Value result. The same size expressions appear as parameter sizes in
        // AddColumnParameters. The record is a struct passed by value, so the caller sees the
        // trimmed values only through the return value.
        record.Subject = DbHelper.TruncateString(record.Subject, 1);
        record.Description = DbHelper.TruncateString(record.Description, IntConstants.Value(8));
        record.Summary = DbHelper.TruncateString(record.Summary, IntConstants.Value(6));
        record.Remarks = DbHelper.TruncateString(record.Remarks, IntConstants.Value(6));
        record.Notes = DbHelper.TruncateString(record.Notes, IntConstants.Value(84));
        record.Location = DbHelper.TruncateString(record.Location, IntConstants.Value(31));
        record.Reference = DbHelper.TruncateString(record.Reference, 1);
        record.Owner = DbHelper.TruncateString(record.Owner, IntConstants.Value(6));
        record.Contact = DbHelper.TruncateString(record.Contact, IntConstants.Value(6));
        // The audit user names are limited to 15, the same literal size given to the Int32
        // parameters in AddColumnParameters.
        record.RecordAuditInfo.CreatedBy = DbHelper.TruncateString(record.RecordAuditInfo.CreatedBy, 15);
        record.RecordAuditInfo.ChangedBy = DbHelper.TruncateString(record.RecordAuditInfo.ChangedBy, 15);

        return record;
    }

    /// <summary>
    ///  Adds the parameters of the Insert or Update command
    /// </summary>
    /// <param name="dbcmd">  Existing DbCommand object  </param>
    /// <param name="kind">  Command kind  </param>
    internal static void AddColumnParameters(System.Data.Common.DbCommand dbcmd, int kind)
    {
        // Adds the column parameters in a fixed order, then lets DbHelper.AddParameters append the
        // ones that depend on kind. SetParameterValues later finds parameters by name, so its
        // resource strings must resolve to the names created here.
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(84044), DbType.Int32, 15));
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(84074), DbType.String, IntConstants.Value(6)));
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(84951), DbType.String, IntConstants.Value(31)));
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(83661), DbType.String, IntConstants.Value(6)));
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(83525), DbType.String, 1));
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(83522), DbType.String, IntConstants.Value(84)));
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(83539), DbType.String, IntConstants.Value(6)));
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(83559), DbType.String, IntConstants.Value(6)));
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(83583), DbType.String, IntConstants.Value(8)));
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(83568), DbType.Int32, 15));
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(82309), DbType.Int32, 15));
        dbcmd.Parameters.Add(DbHelper.CreateParameter(ResourceStrings.GetString(82324), DbType.String, 1));
        // Kind-specific parameters go last, after the fixed columns above.
        DbHelper.AddParameters(dbcmd, kind);
    }

    // Method to fill the command parameters with the fields of the SettingsRecord
    /// <summary>
    ///  Fills the parameters of the command with information from the settings record.
    /// </summary>
    /// <param name="record">  SettingsRecord with Insert or Update information  </param>
    /// <param name="dbcmd">  Existing DbCommand object  </param>
    /// <param name="kind">  Command kind  </param>
    internal static void SetParameterValues(SettingsRecord record, System.Data.Common.DbCommand dbcmd, int kind)
    {
        // For the insert kind, an id of zero or less is replaced from the counter. Because record
        // is a copy, the new id reaches only the command parameter and is not returned to the
        // caller.
        if ((kind == (int)ParameterKind.Kind2) && (record.Id <= 0))
        {
            record.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(82358), "");
        }
        // Ids go through NullableIntToDbValue and text through StringToDbValue. DbHelper decides
        // how empty or missing values become database values.
        dbcmd.Parameters[ResourceStrings.GetString(82404)].Value = DbHelper.NullableIntToDbValue(record.Id);
        dbcmd.Parameters[ResourceStrings.GetString(82088)].Value = DbHelper.NullableIntToDbValue(record.CategoryId);
        dbcmd.Parameters[ResourceStrings.GetString(82243)].Value = DbHelper.StringToDbValue(record.Subject);
        dbcmd.Parameters[ResourceStrings.GetString(82418)].Value = DbHelper.StringToDbValue(record.Description);
        dbcmd.Parameters[ResourceStrings.GetString(82302)].Value = DbHelper.StringToDbValue(record.Summary);
        dbcmd.Parameters[ResourceStrings.GetString(82267)].Value = DbHelper.StringToDbValue(record.Remarks);
        dbcmd.Parameters[ResourceStrings.GetString(82227)].Value = DbHelper.StringToDbValue(record.Notes);
        dbcmd.Parameters[ResourceStrings.GetString(82182)].Value = DbHelper.StringToDbValue(record.Location);
        dbcmd.Parameters[ResourceStrings.GetString(82055)].Value = DbHelper.StringToDbValue(record.Reference);
        dbcmd.Parameters[ResourceStrings.GetString(82281)].Value = DbHelper.StringToDbValue(record.Owner);
        dbcmd.Parameters[ResourceStrings.GetString(82152)].Value = DbHelper.StringToDbValue(record.Contact);
        // The tenant comes from DbHelper.GetTenantId at call time, not from the record. The same
        // record written under another tenant context gets that tenant.
        dbcmd.Parameters[ResourceStrings.GetString(82239)].Value = DbHelper.NullableIntToDbValue(DbHelper.GetTenantId());
        // Kind-specific values are filled last, matching the order in AddColumnParameters.
        DbHelper.AddParameterValues(dbcmd, kind);
    }

    // Insert Command

    /// <summary>
    ///  Inserts a new row in the TApplicationParam with information from the SettingsRecord
    /// </summary>
    /// <return>  ID of the inserted row, -1 otherwise  </return>
    /// <param name="record">  SettingsRecord with Insert information  </param>
    internal static int SaveSettings(SettingsRecord record)
    {
        // Forwards null for both connection and transaction. DbHelper.ExecuteNonQuery then
        // receives the nulls unchanged.
        return SaveSettingsInTransaction(record, null, null);
    }

    /// <summary>
    ///  Inserts a new row in the TApplicationParam with information from the SettingsRecord
    /// </summary>
    /// <return>  ID of the inserted row, -1 otherwise  </return>
    /// <param name="record">  SettingsRecord with Insert information  </param>
    /// <param name="connection">  Existing DbConnection object  </param>
    /// <param name="transaction">  Existing DbTransaction object  </param>
    internal static int SaveSettingsInTransaction(SettingsRecord record, System.Data.Common.DbConnection connection, System.Data.Common.DbTransaction transaction)
    {
        // Normalizes first, so the trimmed values are the ones escaped and written.
        record = NormalizeSettings(record);

        // Ids of zero or less are replaced by the next value of the counter. A positive id from
        // the caller is written as given.
        if (record.Id <= 0)
        {
            record.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(82845), "");
        }

        // The statement is resource fragments interleaved with values. Ids and the category are
        // formatted in as numbers, and text goes through EscapeSqlText (it's becomes it''s) or
        // DbHelper.QuoteOrNull. The audit part takes UnixTime.UnixSecondsNow(), DbHelper's null
        // text and the row version. Reordering the array changes the generated SQL, so fragments
        // and values must stay paired.
        string[] sqlCommand = {   ResourceStrings.GetString(82794),
                                  Environment.NewLine,
                                  ResourceStrings.GetString(82539),
                                  string.Format(ResourceStrings.GetString(82547), record.Id, DbHelper.GetTenantId()),
                                  string.Format(ResourceStrings.GetString(97670), record.CategoryId),
                                  ResourceStrings.GetString(97694), EscapeSqlText(record.Subject),
                                  ResourceStrings.GetString(97690), EscapeSqlText(record.Description),
                                  ResourceStrings.GetString(97683), EscapeSqlText(record.Summary),
                                  ResourceStrings.GetString(97704), DbHelper.QuoteOrNull(record.Remarks),
                                  ResourceStrings.GetString(97700), DbHelper.QuoteOrNull(record.Notes),
                                  ResourceStrings.GetString(97699), DbHelper.QuoteOrNull(record.Location),
                                  ResourceStrings.GetString(97233), EscapeSqlText(record.Reference),
                                  ResourceStrings.GetString(97704), DbHelper.QuoteOrNull(record.Owner),
                                  ResourceStrings.GetString(97699), DbHelper.QuoteOrNull(record.Contact),
                                  ResourceStrings.GetString(97699),
                                  string.Format(ResourceStrings.GetString(97273), UnixTime.UnixSecondsNow(), DbHelper.GetNullText(), DbHelper.FormatNullableDouble(record.RecordAuditInfo.RowVersion)),
                                  ResourceStrings.GetString(97053)
                              };

        // Success means exactly one affected row. Zero or several give -1, and the id drawn from
        // the counter above is not returned then.
        if (DbHelper.ExecuteNonQuery(String.Concat(sqlCommand), connection, transaction) == 1)
        {
            return record.Id;
        }

        return -1;
    }

    /// <summary>
    ///  Creates an empty DbCommand object for the Insert command
    /// </summary>
    /// <return>  DbCommand object associate with a DbConnection object  </return>
    /// <param name="connection">  Existing DbConnection object  </param>
    internal static System.Data.Common.DbCommand CreateInsertCommand(System.Data.Common.DbConnection connection)
    {
        // The command text is two fragments joined by a newline. Kind2 parameters are defined
        // before the connection is opened and before Prepare, so the prepared command already
        // knows all its parameters.
        System.Data.Common.DbCommand dbcmd = DbHelper.CreateCommand(ResourceStrings.GetString(97063) + Environment.NewLine + ResourceStrings.GetString(96800), connection);
        AddColumnParameters(dbcmd, (int)ParameterKind.Kind2);

        // The connection passed in is opened here and stays open for the returned command, so
        // closing it is left to the caller.
        connection.Open();

        dbcmd.Prepare();

        return dbcmd;
    }

    // Update Command

    /// <summary>
    ///  Updates an existing record in the TApplicationParam with information from the SettingsRecord
    /// </summary>
    /// <return>  'true' if row was updated, 'false' otherwise  </return>
    /// <param name="record">  SettingsRecord with Update information  </param>
    internal static bool UpdateSettings(SettingsRecord record)
    {
        // Forwards null for both connection and transaction to UpdateSettingsInTransaction.
        return UpdateSettingsInTransaction(record, null, null);
    }

    /// <summary>
    ///  Updates an existing record in the TApplicationParam with information from the SettingsRecord
    /// </summary>
    /// <return>  'true' if row was updated, 'false' otherwise  </return>
    /// <param name="record">  SettingsRecord with Update information  </param>
    /// <param name="connection">  Existing DbConnection object  </param>
    /// <param name="transaction">  Existing DbTransaction object  </param>
    internal static bool UpdateSettingsInTransaction(SettingsRecord record, System.Data.Common.DbConnection connection, System.Data.Common.DbTransaction transaction)
    {
        // Normalizes first, as the insert does. Unlike the insert, no id is generated, so an id of
        // zero or less is written into the statement as it is.
        record = NormalizeSettings(record);

        // Same interleaving of fragments and escaped values as the insert. The last two fragments
        // take record.Id and DbHelper.GetTenantId(), so both shape the statement, and GetNullText
        // is wrapped in QuoteOrNull here.
        string[] sqlCommand = {   ResourceStrings.GetString(95532),
                                  string.Format(ResourceStrings.GetString(95563), record.CategoryId),
                                  ResourceStrings.GetString(95596), EscapeSqlText(record.Subject),
                                  ResourceStrings.GetString(95587), EscapeSqlText(record.Description),
                                  ResourceStrings.GetString(95375), EscapeSqlText(record.Summary),
                                  ResourceStrings.GetString(95418), DbHelper.QuoteOrNull(record.Remarks),
                                  ResourceStrings.GetString(95431), DbHelper.QuoteOrNull(record.Notes),
                                  ResourceStrings.GetString(95469), DbHelper.QuoteOrNull(record.Location),
                                  ResourceStrings.GetString(95477), EscapeSqlText(record.Reference),
                                  ResourceStrings.GetString(95242), DbHelper.QuoteOrNull(record.Owner),
                                  ResourceStrings.GetString(95252), DbHelper.QuoteOrNull(record.Contact),
                                  ResourceStrings.GetString(95275),
                                  string.Format(ResourceStrings.GetString(95268), UnixTime.UnixSecondsNow(), DbHelper.QuoteOrNull(DbHelper.GetNullText()), DbHelper.FormatNullableDouble(record.RecordAuditInfo.RowVersion)),
                                  string.Format(ResourceStrings.GetString(95340), record.Id),
                                  string.Format(ResourceStrings.GetString(96142), DbHelper.GetTenantId())
                              };

        // True only when exactly one row is affected. No match, or several matches, give false.
        return (DbHelper.ExecuteNonQuery(String.Concat(sqlCommand), connection, transaction) == 1);
    }

    /// <summary>
    ///  Creates an empty DbCommand object for the Update command
    /// </summary>
    /// <return>  DbCommand object associate with a DbConnection object  </return>
    /// <param name="connection">  Existing DbConnection object  </param>
    internal static System.Data.Common.DbCommand CreateUpdateCommand(System.Data.Common.DbConnection connection)
    {
        // Built from a single fragment. Kind3 parameters are added before Open and Prepare,
        // mirroring CreateInsertCommand.
        System.Data.Common.DbCommand dbcmd = DbHelper.CreateCommand(ResourceStrings.GetString(96150), connection);
        AddColumnParameters(dbcmd, (int)ParameterKind.Kind3);

        // Opened here for the returned prepared command. The caller must close it when done.
        connection.Open();

        dbcmd.Prepare();

        return dbcmd;
    }

    /// <summary>
    ///  Returns the ID of the application parameter matching name and description
    /// </summary>
    /// <param name="kind">  Command kind  </param>
    /// <param name="category">  application parameter category  </param>
    /// <param name="name">  application parameter name  </param>
    /// <param name="remarks">  application parameter remarks  </param>
    internal static int FindIdByNameAndRemarks(int kind, int category, string name, string remarks)
    {
        // Builds the query in pieces: the base fragment, then optional filters, the tenant filter
        // and, for one kind only, a category filter.
        string sqlCommand = ResourceStrings.GetString(94604);

        // Only an exactly empty name skips its filter. A null name passes this check,
        // EscapeSqlText returns null, and string.Format puts nothing in its place.
        if (name != "")
        {
            sqlCommand += string.Format(ResourceStrings.GetString(94698), EscapeSqlText(name));
        }

        // Same rule as for name: an empty remarks string adds no filter.
        if (remarks != "")
        {
            sqlCommand += string.Format(ResourceStrings.GetString(94477), EscapeSqlText(remarks));
        }

        // The tenant filter is always appended, so lookups are limited to the current tenant as
        // DbHelper builds it.
        sqlCommand += DbHelper.BuildTenantFilter("");

        // The category argument is used only for Kind3. For every other kind it has no effect on
        // the query.
        if (kind == (int)ParameterKind.Kind3)
        {
            sqlCommand += string.Format(ResourceStrings.GetString(94481), category);
        }

        // Returns whatever integer DbHelper.ExecuteScalarInt yields for the query. Null is passed
        // through as its second argument.
        return DbHelper.ExecuteScalarInt(sqlCommand, null);
    }

    public static bool HasParameterValue(HdApplicationParametersEnumType parameterType)
    {
        // Uses the enum member's name inside a fixed category taken from the resource strings.
        return HasNamedValue(ResourceStrings.GetString(94558), parameterType.ToString());
    }

    public static bool HasNamedValue(string category, string name)
    {
        // Category and name are escaped and placed between fixed fragments. The tenant filter is
        // added after the array is joined.
        string[] sqlCommand = {   ResourceStrings.GetString(94574),
                                  EscapeSqlText(category),
                                  ResourceStrings.GetString(94426),
                                  EscapeSqlText(name),
                                  ResourceStrings.GetString(94216)
                              };

        // True only when the scalar result equals 1. A result of 0 or 2 both give false.
        return DbHelper.ExecuteScalarInt(String.Concat(String.Concat(sqlCommand), DbHelper.BuildTenantFilter("")), null) == 1;
    }

    public static string GetParameterName(HdApplicationParametersEnumType parameterType)
    {
        // For a defined member this is its name, e.g. SMTPServerPort. A value outside the enum
        // gives its digits as text.
        return parameterType.ToString();
    }

    public static HdApplicationParametersEnumType ParseParameterName(string name)
    {
        try
        {
            // Enum.Parse is case-sensitive, so "smtpservername" fails. Numeric text parses too:
            // "3" gives SMTPUseSsl, since the values count up from None = 0.
            return (HdApplicationParametersEnumType)Enum.Parse(typeof(HdApplicationParametersEnumType), name);
        }
        catch
        {
            // Any failure, including null or an unknown name, becomes None. The loaders' switches
            // have no case for None, so such rows are skipped.
            return HdApplicationParametersEnumType.None;
        }
    }

    internal static string GetParameterText(HdApplicationParametersEnumType parameterType)
    {
        // Reads from a fixed category. An enum value with no stored row gives whatever
        // ExecuteScalarString returns for an empty result.
        return QueryParameterText(ResourceStrings.GetString(94213), parameterType);
    }

    internal static string QueryScalarText(string category, string name)
    {
        // Builds the query with BuildValueQuery, so a blank category or name leaves out that
        // filter, and passes null for the remaining two arguments.
        return DbHelper.ExecuteScalarString(BuildValueQuery(category, name), null, null);
    }

    internal static string QueryParameterText(string category, HdApplicationParametersEnumType parameterType)
    {
        // Turns the enum member into the stored name before the lookup.
        string name = GetParameterName(parameterType);
        return QueryScalarText(category, name);
    }

    internal static bool IsTrueValue(string name)
    {
        // The boolean helpers compare the stored text with a resource string using ==, an ordinal,
        // case-sensitive match. Only that exact text counts as true; any other text, including a
        // different letter case, gives false.
        return QueryScalarText(ResourceStrings.GetString(94225), name) == ResourceStrings.GetString(94248);
    }

    internal static bool IsParameterTrue(HdApplicationParametersEnumType parameterType)
    {
        // Same exact comparison as IsTrueValue, for an enum-named parameter in a fixed category.
        return QueryParameterText(ResourceStrings.GetString(94250), parameterType) == ResourceStrings.GetString(94269);
    }

    internal static bool IsNamedValueTrue(string category, string name)
    {
        // Caller picks the category and name. The stored text must equal the resource string
        // exactly.
        return QueryScalarText(category, name) == ResourceStrings.GetString(94271);
    }

    internal static bool IsParameterTrueInCategory(string category, HdApplicationParametersEnumType parameterType)
    {
        // Caller picks the category while the name comes from the enum member.
        return QueryParameterText(category, parameterType) == ResourceStrings.GetString(94265);
    }

    /// <summary>
    ///  Loads the mail server and e-mail notification parameters
    /// </summary>
    internal static ApplicationParameters LoadApplicationParameters()
    {
        // Every field gets an explicit starting value. A missing row then leaves an empty string,
        // or port 25 and SSL false, rather than null.
        ApplicationParameters parameters = default(ApplicationParameters);

        parameters.SmtpServerName = "";
        parameters.SmtpServerPort = 25;
        parameters.SmtpUseSsl = false;
        parameters.SmtpServerUserName = "";
        parameters.SmtpServerPassword = "";
        parameters.EmailNotification2 = "";
        parameters.EmailNotificationSubject2 = "";
        parameters.EmailNotificationBody2 = "";
        parameters.EmailAddressFrom2 = "";
        parameters.EmailNotificationNewRequestTemplSubject2 = "";
        parameters.EmailNotificationNewRequestTempl2 = "";
        parameters.EmailNotificationNewRequestRecipientRoles2 = "";
        parameters.EmailNotificationSolverAssignmentTemplSubject2 = "";
        parameters.EmailNotificationSolverAssignmentTempl2 = "";
        parameters.EmailNotificationSolverAssignmentRecipientRoles2 = "";
        parameters.ReservedOne = "";
        parameters.ReservedTwo = "";
        parameters.ReservedThree = "";
        parameters.EmailNotificationStatusChangeTemplSubject2 = "";
        parameters.EmailNotificationStatusChangeTempl2 = "";
        parameters.EmailNotificationStatusChangeProcessedRecipientRoles2 = "";
        parameters.EmailNotificationStatusChangeWaitingRecipientRoles2 = "";
        parameters.EmailNotificationStatusChangeResolvedRecipientRoles2 = "";
        parameters.EmailNotificationStatusChangeCanceledRecipientRoles2 = "";
        parameters.EmailNotificationStatusChangeRefusedRecipientRoles2 = "";
        parameters.EmailNotificationStatusChangeReopenedRecipientRoles2 = "";
        parameters.EmailNotificationStatusChangeAcceptedRecipientRoles2 = "";
        parameters.EmailNotificationNoteAdditionTemplSubject2 = "";
        parameters.EmailNotificationNoteAdditionTempl2 = "";
        parameters.EmailNotificationNoteAdditionRecipientRoles2 = "";
        parameters.EmailNotificationRequestDelegationTemplSubject2 = "";
        parameters.EmailNotificationRequestDelegationTempl2 = "";
        parameters.EmailNotificationRequestDelegationRecipientRoles2 = "";
        parameters.EmailNotificationRequestDeputyDelegationTemplSubject2 = "";
        parameters.EmailNotificationRequestDeputyDelegationTempl2 = "";
        parameters.EmailNotificationRequestDeputyDelegationRecipientRoles2 = "";
        parameters.EmailNotificationRequestApprovalRequestTemplSubject2 = "";
        parameters.EmailNotificationRequestApprovalRequestTempl2 = "";
        parameters.EmailNotificationRequestApprovalRequestRecipientRoles2 = "";
        parameters.EmailNotificationRequestApprovalResponseTemplSubject2 = "";
        parameters.EmailNotificationRequestApprovalResponseTempl2 = "";
        parameters.EmailNotificationRequestApprovalResponseRecipientRoles2 = "";
        parameters.EmailNotificationRequestAssignTimeoutTemplSubject2 = "";
        parameters.EmailNotificationRequestAssignTimeoutTempl2 = "";
        parameters.EmailNotificationRequestAssignTimeoutRecipientRoles2 = "";
        parameters.EmailNotificationRequestCloseTimeoutTemplSubject2 = "";
        parameters.EmailNotificationRequestCloseTimeoutTempl2 = "";
        parameters.EmailNotificationRequestCloseTimeoutRecipientRoles2 = "";
        parameters.BaseUrl = "";

        System.Data.Common.DbConnection sqlConn = ConnectionFactory.CreateDefaultConnection();
        System.Data.Common.DbDataReader    sqlReadCmd = null;

        try
        {
            // Reads all rows of one category. The empty name adds no name filter in
            // BuildParameterQuery.
            sqlReadCmd = DbHelper.ExecuteReader(BuildParameterQuery(ResourceStrings.GetString(94267), ""), sqlConn, null, true);
            // Every row is visited. If two rows carry the same name, the later one overwrites the
            // earlier value.
            while (sqlReadCmd.Read())
            {
                string name = sqlReadCmd[ResourceStrings.GetString(94258)].ToString();
                string value = sqlReadCmd[ResourceStrings.GetString(94272)].ToString();
                // Unknown names map to None and fall through the switch without effect.
                HdApplicationParametersEnumType parameterType = ParseParameterName(name);

                switch (parameterType)
                {
                    case HdApplicationParametersEnumType.SMTPServerName:
                        parameters.SmtpServerName = value;
                        break;
                    case HdApplicationParametersEnumType.SMTPServerPort:
                        // Text that is not a number, is empty, or exceeds the short range throws
                        // in Convert.ToInt16. "abc" or "" both leave the port at 25.
                        try
                        {
                            parameters.SmtpServerPort = Convert.ToInt16(value);
                        }
                        catch
                        {
                            parameters.SmtpServerPort = 25;
                        }
                        break;
                    case HdApplicationParametersEnumType.SMTPUseSsl:
                        // SSL is on only when the stored text exactly equals the resource string.
                        // Any other text turns it off, even one read after an earlier matching
                        // row.
                        parameters.SmtpUseSsl = value == ResourceStrings.GetString(94289);
                        break;
                    case HdApplicationParametersEnumType.SMTPServerUserName:
                        parameters.SmtpServerUserName = value;
                        break;
                    case HdApplicationParametersEnumType.SMTPServerPassword:
                        parameters.SmtpServerPassword = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotification:
                        parameters.EmailNotification2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationSubject:
                        parameters.EmailNotificationSubject2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationBody:
                        parameters.EmailNotificationBody2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailAddressFrom:
                        parameters.EmailAddressFrom2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationNewRequestTemplSubject:
                        parameters.EmailNotificationNewRequestTemplSubject2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationNewRequestTempl:
                        parameters.EmailNotificationNewRequestTempl2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationNewRequestRecipientRoles:
                        parameters.EmailNotificationNewRequestRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationSolverAssignmentTemplSubject:
                        parameters.EmailNotificationSolverAssignmentTemplSubject2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationSolverAssignmentTempl:
                        parameters.EmailNotificationSolverAssignmentTempl2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationSolverAssignmentRecipientRoles:
                        parameters.EmailNotificationSolverAssignmentRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationStatusChangeTemplSubject:
                        parameters.EmailNotificationStatusChangeTemplSubject2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationStatusChangeTempl:
                        parameters.EmailNotificationStatusChangeTempl2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationStatusChangeProcessedRecipientRoles:
                        parameters.EmailNotificationStatusChangeProcessedRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationStatusChangeWaitingRecipientRoles:
                        parameters.EmailNotificationStatusChangeWaitingRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationStatusChangeResolvedRecipientRoles:
                        parameters.EmailNotificationStatusChangeResolvedRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationStatusChangeCanceledRecipientRoles:
                        parameters.EmailNotificationStatusChangeCanceledRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationStatusChangeRefusedRecipientRoles:
                        parameters.EmailNotificationStatusChangeRefusedRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationStatusChangeReopenedRecipientRoles:
                        parameters.EmailNotificationStatusChangeReopenedRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationStatusChangeAcceptedRecipientRoles:
                        parameters.EmailNotificationStatusChangeAcceptedRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationNoteAdditionTemplSubject:
                        parameters.EmailNotificationNoteAdditionTemplSubject2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationNoteAdditionTempl:
                        parameters.EmailNotificationNoteAdditionTempl2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationNoteAdditionRecipientRoles:
                        parameters.EmailNotificationNoteAdditionRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestDelegationTemplSubject:
                        parameters.EmailNotificationRequestDelegationTemplSubject2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestDelegationTempl:
                        parameters.EmailNotificationRequestDelegationTempl2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestDelegationRecipientRoles:
                        parameters.EmailNotificationRequestDelegationRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestDeputyDelegationTemplSubject:
                        parameters.EmailNotificationRequestDeputyDelegationTemplSubject2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestDeputyDelegationTempl:
                        parameters.EmailNotificationRequestDeputyDelegationTempl2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestDeputyDelegationRecipientRoles:
                        parameters.EmailNotificationRequestDeputyDelegationRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestApprovalRequestTemplSubject:
                        parameters.EmailNotificationRequestApprovalRequestTemplSubject2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestApprovalRequestTempl:
                        parameters.EmailNotificationRequestApprovalRequestTempl2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestApprovalRequestRecipientRoles:
                        parameters.EmailNotificationRequestApprovalRequestRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestApprovalResponseTemplSubject:
                        parameters.EmailNotificationRequestApprovalResponseTemplSubject2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestApprovalResponseTempl:
                        parameters.EmailNotificationRequestApprovalResponseTempl2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestApprovalResponseRecipientRoles:
                        parameters.EmailNotificationRequestApprovalResponseRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestAssignTimeoutTemplSubject:
                        parameters.EmailNotificationRequestAssignTimeoutTemplSubject2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestAssignTimeoutTempl:
                        parameters.EmailNotificationRequestAssignTimeoutTempl2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestAssignTimeoutRecipientRoles:
                        parameters.EmailNotificationRequestAssignTimeoutRecipientRoles2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestCloseTimeoutTemplSubject:
                        parameters.EmailNotificationRequestCloseTimeoutTemplSubject2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestCloseTimeoutTempl:
                        parameters.EmailNotificationRequestCloseTimeoutTempl2 = value;
                        break;
                    case HdApplicationParametersEnumType.EmailNotificationRequestCloseTimeoutRecipientRoles:
                        parameters.EmailNotificationRequestCloseTimeoutRecipientRoles2 = value;
                        break;
                    // Last mapped name. Enum members declared after BaseURL reach this switch but
                    // have no case.
                    case HdApplicationParametersEnumType.BaseURL:
                        parameters.BaseUrl = value;
                        break;
                }
            }
        }
        finally
        {
            // Closes the reader and connection even if reading or a conversion outside the try
            // blocks throws.
            DbHelper.CloseReaderAndConnection(sqlConn, sqlReadCmd);
        }

        return parameters;
    }

    /// <summary>
    ///  Loads the server name, port and user name parameters
    /// </summary>
    internal static SmtpSettings LoadSmtpSettings()
    {
        SmtpSettings settings = default(SmtpSettings);

        settings.SmtpServerName = "";
        // The default port comes from IntConstants.Value(98) here, not the literal 25 used by
        // LoadApplicationParameters.
        settings.SmtpServerPort = (short)IntConstants.Value(98);
        settings.SmtpServerUserName = "";

        System.Data.Common.DbConnection sqlConn = ConnectionFactory.CreateDefaultConnection();
        System.Data.Common.DbDataReader    sqlReadCmd = null;

        try
        {
            // Reads a category given by its own resource string, distinct from the one used by
            // LoadApplicationParameters.
            sqlReadCmd = DbHelper.ExecuteReader(BuildParameterQuery(ResourceStrings.GetString(94008), ""), sqlConn, null, true);
            while (sqlReadCmd.Read())
            {
                string name = sqlReadCmd[ResourceStrings.GetString(94025)].ToString();
                string value = sqlReadCmd[ResourceStrings.GetString(94040)].ToString();
                HdApplicationParametersEnumType parameterType = ParseParameterName(name);

                // Switches on the enum's integer value minus IntConstants.Value(82). Cases 0, 1
                // and 3 set name, port and user name, and case 2 is ignored. Which rows land in
                // each case depends on that offset and on member order in the enum, so reordering
                // members changes the mapping.
                switch ((int)parameterType - IntConstants.Value(82))
                {
                    case 0:
                        settings.SmtpServerName = value;
                        break;
                    case 1:
                        try
                        {
                            // A bad or out-of-range value falls back to the same IntConstants
                            // default used above.
                            settings.SmtpServerPort = Convert.ToInt16(value);
                        }
                        catch (Exception)
                        {
                            settings.SmtpServerPort = (short)IntConstants.Value(98);
                        }
                        break;
                    case 3:
                        settings.SmtpServerUserName = value;
                        break;
                }
            }
        }
        finally
        {
            // Always closes the reader and connection, as in LoadApplicationParameters.
            DbHelper.CloseReaderAndConnection(sqlConn, sqlReadCmd);
        }

        return settings;
    }

    internal static string BuildHelpDeskQuery(string value)
    {
        // Fixed category taken from a resource string, with the caller's value as the name filter.
        return BuildParameterQuery(ResourceStrings.GetString(93832), value);
    }

    internal static string BuildParameterQuery(string category, string name)
    {
        string sqlCommand = ResourceStrings.GetString(93816);

        // A null, empty or whitespace-only category leaves the base query unchanged. Only a real
        // category appends its escaped filter.
        if (!string.IsNullOrWhiteSpace(category))
        {
            sqlCommand = sqlCommand + ResourceStrings.GetString(92311) + EscapeSqlText(category) + ResourceStrings.GetString(92383);
        }

        if (!string.IsNullOrWhiteSpace(name))
        {
            // Same rule for name. Both filters end with the same closing fragment, so each escaped
            // value sits between a prefix and that closing text.
            sqlCommand = sqlCommand + ResourceStrings.GetString(92376) + EscapeSqlText(name) + ResourceStrings.GetString(92383);
        }

        return sqlCommand;
    }

    internal static string BuildValueQuery(string category, string name)
    {
        // Mirrors BuildParameterQuery but starts from a different base fragment and filter
        // fragments. Blank or null arguments likewise add nothing.
        string sqlCommand = ResourceStrings.GetString(92183);

        if (!string.IsNullOrWhiteSpace(category))
        {
            sqlCommand = sqlCommand + ResourceStrings.GetString(92275) + EscapeSqlText(category) + ResourceStrings.GetString(93090);
        }

        if (!string.IsNullOrWhiteSpace(name))
        {
            // The name filter is appended after the category filter, so with both present the
            // category comes first in the text.
            sqlCommand = sqlCommand + ResourceStrings.GetString(93119) + EscapeSqlText(name) + ResourceStrings.GetString(93090);
        }

        return sqlCommand;
    }

    private static string EscapeSqlText(string value)
    {
        // Doubles each single quote, so it's becomes it''s, and returns null for null. It adds no
        // surrounding quotes; those must come from the fragments placed around the value.
        return value == null ? null : value.Replace("'", "''");
    }
};

#endregion
