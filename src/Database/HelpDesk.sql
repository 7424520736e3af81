-- The help-desk database (Microsoft SQL Server, T-SQL). The SQL Server stand-in in stubs/SqlServer loads it too.

-- request categories (RequestCategoryStore). Code is the tag a mail subject may carry; Keyword a text that picks
-- the category when a subject contains it (leaf categories only); ParentID the parent category; CalendarID the
-- business-hours calendar (THDCalendar) of the category's times; AssignTime, TimeToSolve (the request's deadline),
-- ReminderTime, EscalateTime are business minutes. Flags are 'Y' / 'N'.
CREATE TABLE THDRequestCategory (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    SortOrder INT,
    IsMain NVARCHAR(1),
    Title NVARCHAR(100),
    Name NVARCHAR(100),
    Visible NVARCHAR(1),
    AutoAssign NVARCHAR(1),
    Description NVARCHAR(255),
    Remarks NVARCHAR(4000),
    NeedsApproval NVARCHAR(1),
    NotifySolvers NVARCHAR(1),
    CalendarID INT,
    SolverGroupID INT,
    ParentID INT,
    Keyword NVARCHAR(100),
    Active NVARCHAR(1),
    Code NVARCHAR(50),
    Color NVARCHAR(50),
    CreatedAt BIGINT,
    CreatedBy NVARCHAR(100),
    ChangedAt BIGINT,
    ChangedBy NVARCHAR(100),
    RowVersion BIGINT,
    AssignTime INT,
    TimeToSolve INT,
    ReminderTime INT,
    DefaultPriorityID INT,
    ApproverID INT,
    EscalateTime INT,
    EscalationGroupID INT
)
GO

-- request priorities (RequestPriorityData). Code is the tag a mail subject may carry; CategoryID limits the
-- priority to one category (NULL: any); ResolveMinutes (the request's due date), ResponseMinutes, ReminderMinutes,
-- Escalation are business minutes; Severity 0 (unspecified) .. 6 (critical).
CREATE TABLE THDRequestPriority (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    Severity INT,
    Urgent NVARCHAR(1),
    Description NVARCHAR(100),
    Name NVARCHAR(100),
    CategoryID INT,
    Color NVARCHAR(20),
    Impact INT,
    ResolveMinutes INT,
    ResponseMinutes INT,
    Weight INT,
    ReminderMinutes INT,
    Active NVARCHAR(1),
    Code NVARCHAR(50),
    Icon NVARCHAR(50),
    CreatedAt BIGINT,
    CreatedBy NVARCHAR(100),
    ChangedAt BIGINT,
    ChangedBy NVARCHAR(100),
    RowVersion BIGINT,
    Escalation INT,
    SortOrder INT,
    SolverGroupID INT
)
GO

-- business-hours calendars (RequestPriorityData.AddBusinessMinutes, reached through THDRequestCategory.CalendarID).
-- <Day>StartTime / <Day>EndTime: seconds after midnight; both NULL: the day is closed; only one NULL: from 00:00 / until 24:00.
CREATE TABLE THDCalendar (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    Name NVARCHAR(100),
    SundayStartTime INT,
    SundayEndTime INT,
    MondayStartTime INT,
    MondayEndTime INT,
    TuesdayStartTime INT,
    TuesdayEndTime INT,
    WednesdayStartTime INT,
    WednesdayEndTime INT,
    ThursdayStartTime INT,
    ThursdayEndTime INT,
    FridayStartTime INT,
    FridayEndTime INT,
    SaturdayStartTime INT,
    SaturdayEndTime INT,
    CreatedAt BIGINT,
    CreatedBy NVARCHAR(100),
    ChangedAt BIGINT,
    ChangedBy NVARCHAR(100),
    RowVersion BIGINT
)
GO

-- Application parameters (HelpDeskSettings): one row per parameter, Category = 'HelpDesk', Name = the
-- HdApplicationParametersEnumType member name, Value = its text (booleans 'Y').
CREATE TABLE TApplicationParam (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT NULL,
    ParentId INT NULL,
    CategoryId INT NULL,
    Kind NVARCHAR(1) NULL,
    Name NVARCHAR(100) NULL,
    Category NVARCHAR(50) NULL,
    Remarks NVARCHAR(50) NULL,
    Value NVARCHAR(4000) NULL,
    DataType NVARCHAR(4000) NULL,
    Locked NVARCHAR(1) NULL,
    Owner NVARCHAR(50) NULL,
    Contact NVARCHAR(50) NULL,
    CreatedAt BIGINT NULL,
    CreatedBy NVARCHAR(100) NULL,
    ChangedAt BIGINT NULL,
    ChangedBy NVARCHAR(100) NULL,
    RowVersion BIGINT NULL
)
GO

-- Audit events (AuditEventRepository): Kind 'I' / 'W' / 'E', Context = the event text.
CREATE TABLE TApplicationEvent (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT NULL,
    SeqNo INT NULL,
    Kind NVARCHAR(20) NULL,
    Category NVARCHAR(100) NULL,
    Priority INT NULL,
    Source NVARCHAR(1) NULL,
    UserName NVARCHAR(100) NULL,
    HostName NVARCHAR(100) NULL,
    ProcessName NVARCHAR(100) NULL,
    ThreadName NVARCHAR(100) NULL,
    ClientAddress NVARCHAR(100) NULL,
    SessionId NVARCHAR(20) NULL,
    RequestPath NVARCHAR(20) NULL,
    ErrorText NVARCHAR(100) NULL,
    Details NVARCHAR(20) NULL,
    Location NVARCHAR(20) NULL,
    Reference NVARCHAR(20) NULL,
    Status NVARCHAR(1) NULL,
    Context NVARCHAR(1000) NULL,
    CreatedAt BIGINT NULL,
    CreatedBy NVARCHAR(100) NULL,
    ChangedAt BIGINT NULL,
    ChangedBy NVARCHAR(100) NULL,
    RowVersion BIGINT NULL
)
GO

-- Key counters (DatabaseContext.IncrementCounter): the last ID handed out per table name.
CREATE TABLE TKeyCounter (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT NULL,
    TableName NVARCHAR(100) NULL,
    LastKey INT NULL,
    Locked NVARCHAR(1) NULL,
    LockedBy NVARCHAR(100) NULL,
    CreatedAt BIGINT NULL,
    CreatedBy NVARCHAR(100) NULL,
    ChangedAt BIGINT NULL,
    ChangedBy NVARCHAR(100) NULL,
    RowVersion BIGINT NULL
)
GO

-- Call-center agent events (AgentEventRepository), one row per AgentEventMessage XML file.
CREATE TABLE TAgentEvent (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT NULL,
    Priority INT NULL,
    Disposition NVARCHAR(30) NULL,
    PassageAt BIGINT NULL,
    Peer NVARCHAR(30) NULL,
    Agent NVARCHAR(30) NULL,
    OperInit NVARCHAR(30) NULL,
    FirstPos NVARCHAR(100) NULL,
    CallId NVARCHAR(30) NULL,
    FirstName NVARCHAR(100) NULL,
    CallInit NVARCHAR(30) NULL,
    CallState NVARCHAR(20) NULL,
    Phone NVARCHAR(100) NULL,
    DeviceId NVARCHAR(4000) NULL,
    DeviceType NVARCHAR(4000) NULL,
    DeviceName NVARCHAR(4000) NULL,
    CreatedAt BIGINT NULL,
    CreatedBy NVARCHAR(100) NULL,
    ChangedAt BIGINT NULL,
    ChangedBy NVARCHAR(100) NULL,
    RowVersion BIGINT NULL
)
GO

-- People (PersonStore): requesters, solvers and managers. Email = mail address; Kind 'U' user / 'S' solver /
-- 'M' manager; SolverGroup = the solver group; CategoryId = the request category a solver or manager serves.
CREATE TABLE TPerson (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT NULL,
    PersNo NVARCHAR(50) NULL,
    LastName NVARCHAR(20) NULL,
    FirstName NVARCHAR(20) NULL,
    MiddleName NVARCHAR(30) NULL,
    Suffix NVARCHAR(30) NULL,
    Address1 NVARCHAR(100) NULL,
    Address2 NVARCHAR(100) NULL,
    City NVARCHAR(1) NULL,
    State NVARCHAR(30) NULL,
    PostalCode NVARCHAR(30) NULL,
    Phone NVARCHAR(100) NULL,
    Fax NVARCHAR(100) NULL,
    Email NVARCHAR(255) NULL,
    BirthDate NVARCHAR(1) NULL,
    Gender NVARCHAR(1) NULL,
    Nation NVARCHAR(30) NULL,
    Occupation NVARCHAR(30) NULL,
    Employer NVARCHAR(20) NULL,
    Comments NVARCHAR(20) NULL,
    Notes NVARCHAR(20) NULL,
    Remarks NVARCHAR(30) NULL,
    Title NVARCHAR(30) NULL,
    Department NVARCHAR(30) NULL,
    Division NVARCHAR(100) NULL,
    Country NVARCHAR(100) NULL,
    Zone NVARCHAR(100) NULL,
    UserGroup NVARCHAR(50) NULL,
    Category NVARCHAR(20) NULL,
    Tag NVARCHAR(100) NULL,
    Priority INT NULL,
    Source NVARCHAR(20) NULL,
    Channel NVARCHAR(1) NULL,
    Method NVARCHAR(1) NULL,
    Reason NVARCHAR(50) NULL,
    Kind NVARCHAR(1) NULL,
    Label NVARCHAR(50) NULL,
    Code NVARCHAR(50) NULL,
    Flags INT NULL,
    SolverGroup INT NULL,
    CategoryId INT NULL,
    CreatedAt BIGINT NULL,
    CreatedBy NVARCHAR(100) NULL,
    ChangedAt BIGINT NULL,
    ChangedBy NVARCHAR(100) NULL,
    RowVersion BIGINT NULL
)
GO

-- request statuses (RequestStatusData). Code is what RequestStatusData.GetRequestStatusCode gives for a status number.
CREATE TABLE THDRequestStatus (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    StatusNo INT,
    IsDefault NVARCHAR(1),
    Title NVARCHAR(100),
    Comment NVARCHAR(100),
    RoleId INT,
    IsClosed NVARCHAR(1),
    Code NVARCHAR(50),
    Abbrev NVARCHAR(50),
    NextId INT,
    ParentId INT,
    CreatedAt BIGINT,
    CreatedBy NVARCHAR(100),
    ChangedAt BIGINT,
    ChangedBy NVARCHAR(100),
    RowVersion BIGINT
)
GO
INSERT INTO THDRequestStatus (ID, OpyId, StatusNo, IsDefault, Title, Comment, RoleId, IsClosed, Code, Abbrev, NextId, ParentId, CreatedAt, CreatedBy, ChangedAt, ChangedBy, RowVersion) VALUES
    (1, 1, 1, 'Y', N'New', N'New request', NULL, 'N', N'New', N'New', NULL, NULL, 0, NULL, NULL, NULL, 0),
    (2, 1, 2, 'N', N'Waiting', N'Waiting for the requester', NULL, 'N', N'Waiting', N'Waiting', NULL, NULL, 0, NULL, NULL, NULL, 0),
    (3, 1, 3, 'N', N'Processed', N'In process', NULL, 'N', N'Processed', N'Processed', NULL, NULL, 0, NULL, NULL, NULL, 0),
    (4, 1, 4, 'N', N'Resolved', N'Resolved', NULL, 'Y', N'Resolved', N'Resolved', NULL, NULL, 0, NULL, NULL, NULL, 0),
    (5, 1, 5, 'N', N'Reopened', N'Reopened', NULL, 'N', N'Reopened', N'Reopened', NULL, NULL, 0, NULL, NULL, NULL, 0),
    (6, 1, 6, 'N', N'Refused', N'Refused', NULL, 'Y', N'Refused', N'Refused', NULL, NULL, 0, NULL, NULL, NULL, 0),
    (7, 1, 7, 'N', N'Canceled', N'Canceled', NULL, 'Y', N'Canceled', N'Canceled', NULL, NULL, 0, NULL, NULL, NULL, 0),
    (8, 1, 8, 'N', N'Accepted', N'Accepted', NULL, 'Y', N'Accepted', N'Accepted', NULL, NULL, 0, NULL, NULL, NULL, 0)
GO

-- help-desk requests (UserRequestDao). Times are unix seconds.
CREATE TABLE THDRequest (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    CategoryId INT,
    StatusId INT,
    PriorityId INT,
    DueDate BIGINT,
    Deadline BIGINT,
    Subject NVARCHAR(255),
    Description NVARCHAR(4000),
    ContactEmail NVARCHAR(255),
    RequesterEmail NVARCHAR(255),
    RequesterId INT,
    CustomerId INT,
    RequesterRemarks NVARCHAR(30),
    RequesterTitle NVARCHAR(30),
    SolverGroupId INT,
    SolverId INT,
    PreviousSolverId INT,
    DeputyRecordId INT,
    WaitingMinutes INT,
    ProcessedAt BIGINT,
    FirstProcessedAt BIGINT,
    ParentId INT,
    RequestTypeId INT,
    Kind NVARCHAR(50),
    Department NVARCHAR(50),
    Resolution NVARCHAR(50),
    Source NVARCHAR(50),
    Notes NVARCHAR(50),
    Channel NVARCHAR(50),
    Label NVARCHAR(50),
    CreatedAt BIGINT,
    CreatedBy NVARCHAR(100),
    ChangedAt BIGINT,
    ChangedBy NVARCHAR(100),
    RowVersion BIGINT
)
GO

-- files attached to a request (AttachmentRepository). RequestId = THDRequest.ID.
CREATE TABLE THDAttachment (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    Folder NVARCHAR(1),
    Url NVARCHAR(1),
    Description NVARCHAR(255),
    FileSize BIGINT,
    FileName NVARCHAR(50),
    TempPath NVARCHAR(4000),
    UrlTemp NVARCHAR(1),
    FileType NVARCHAR(50),
    Path NVARCHAR(50),
    RequestId INT,
    CreatedAt BIGINT,
    CreatedBy NVARCHAR(100),
    ChangedAt BIGINT,
    ChangedBy NVARCHAR(100),
    RowVersion BIGINT
)
GO

-- notes of a request (RequestNote). RequestId = THDRequest.ID, AuthorId = TPerson.ID, StatusId = THDRequestStatus.ID.
CREATE TABLE THDRequestNote (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    Title NVARCHAR(1),
    NoteType NVARCHAR(1),
    NoteText NVARCHAR(4000),
    Rate NVARCHAR(100),
    Reference NVARCHAR(1),
    Count NVARCHAR(50),
    Total NVARCHAR(50),
    Version INT,
    RequestId INT,
    AuthorId INT,
    StatusId INT,
    Phase INT,
    Region INT,
    Sequence INT,
    CreatedAt BIGINT,
    CreatedBy NVARCHAR(100),
    ChangedAt BIGINT,
    ChangedBy NVARCHAR(100),
    RowVersion BIGINT
)
GO

-- deputies (DeputyRepository): from ValidFrom to ValidTo (unix seconds of the days) DeputyId (TPerson.ID) takes the
-- requests of category CategoryId that SolverId (TPerson.ID) solves; SolverGroupId is the deputy's solver group.
CREATE TABLE TDeputy (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    Title NVARCHAR(1),
    Name NVARCHAR(1),
    Descr NVARCHAR(1),
    ValidFrom BIGINT,
    ValidTo BIGINT,
    Code NVARCHAR(1),
    Type NVARCHAR(1),
    Notes NVARCHAR(50),
    Remarks NVARCHAR(50),
    CategoryId INT,
    SolverId INT,
    DeputyId INT,
    SolverGroupId INT,
    CreatedAt BIGINT,
    CreatedBy NVARCHAR(100),
    ChangedAt BIGINT,
    ChangedBy NVARCHAR(100),
    RowVersion BIGINT
)
GO

-- assign rules (AssignRuleData; column names as its plain SQL has them). Written through spMELRILIXRecordInsertUpdate.
CREATE TABLE MELRILIXAssignRule (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    CntId INT,
    DfnId NVARCHAR(1),
    FlowStatus NVARCHAR(1),
    Descr NVARCHAR(50),
    WfName NVARCHAR(20),
    Name NVARCHAR(1),
    UserReturnStep INT,
    TableCode NVARCHAR(1),
    ItemCode NVARCHAR(50),
    ValueCode NVARCHAR(50),
    DOMID BIGINT,
    SesID NVARCHAR(100),
    LastModified BIGINT,
    LastModified_UserSerNum INT,
    LastActionTaken INT,
    SecondaryFlow INT,
    T_ACL_Group INT,
    T_ACL_User INT,
    T_Group_Cert_Group_or_Individual INT,
    SecondaryFlowID INT,
    T_Group_Cert_Group_or_User INT,
    T_Group_Cert_User_Level INT,
    CreatedAt BIGINT,
    CreatedBy NVARCHAR(100),
    ChangedAt BIGINT,
    ChangedBy NVARCHAR(100),
    RowVersion BIGINT
)
GO

-- the contents the assign rules point at (MELRILIXAssignRule.CntId = MELRILIXContent.CntId).
CREATE TABLE MELRILIXContent (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    CntId INT,
    DfnId NVARCHAR(1),
    CreatedAt BIGINT,
    CreatedBy NVARCHAR(100),
    ChangedAt BIGINT,
    ChangedBy NVARCHAR(100),
    RowVersion BIGINT
)
GO

-- inserts a MELRILIX record, or updates it when its ID exists (AssignRuleData.InsertInTransaction passes the arguments
-- in this order; @DOMID is the time of the call, @SesID the user).
CREATE PROCEDURE spMELRILIXRecordInsertUpdate
    @TableName NVARCHAR(50), @ID INT, @OpyId INT, @CntId INT, @DfnId NVARCHAR(1), @FlowStatus NVARCHAR(1),
    @Descr NVARCHAR(50), @WfName NVARCHAR(20), @Name NVARCHAR(1), @UserReturnStep INT, @TableCode NVARCHAR(1),
    @ItemCode NVARCHAR(50), @ValueCode NVARCHAR(50), @DOMID BIGINT, @SesID NVARCHAR(100), @LastModified_UserSerNum INT,
    @LastActionTaken INT, @SecondaryFlow INT, @T_ACL_Group INT, @T_ACL_User INT, @T_Group_Cert_Group_or_Individual INT,
    @SecondaryFlowID INT, @T_Group_Cert_Group_or_User INT, @T_Group_Cert_User_Level INT
AS
BEGIN
    UPDATE MELRILIXAssignRule SET OpyId = @OpyId, CntId = @CntId, DfnId = @DfnId, FlowStatus = @FlowStatus, Descr = @Descr,
        WfName = @WfName, Name = @Name, UserReturnStep = @UserReturnStep, TableCode = @TableCode, ItemCode = @ItemCode,
        ValueCode = @ValueCode, DOMID = @DOMID, SesID = @SesID, LastModified = @DOMID,
        LastModified_UserSerNum = @LastModified_UserSerNum, LastActionTaken = @LastActionTaken, SecondaryFlow = @SecondaryFlow,
        T_ACL_Group = @T_ACL_Group, T_ACL_User = @T_ACL_User, T_Group_Cert_Group_or_Individual = @T_Group_Cert_Group_or_Individual,
        SecondaryFlowID = @SecondaryFlowID, T_Group_Cert_Group_or_User = @T_Group_Cert_Group_or_User,
        T_Group_Cert_User_Level = @T_Group_Cert_User_Level, ChangedAt = @DOMID, ChangedBy = @SesID
    WHERE @TableName = 'MELRILIXAssignRule' AND ID = @ID;
    INSERT INTO MELRILIXAssignRule (ID, OpyId, CntId, DfnId, FlowStatus, Descr, WfName, Name, UserReturnStep, TableCode, ItemCode,
        ValueCode, DOMID, SesID, LastModified, LastModified_UserSerNum, LastActionTaken, SecondaryFlow, T_ACL_Group, T_ACL_User,
        T_Group_Cert_Group_or_Individual, SecondaryFlowID, T_Group_Cert_Group_or_User, T_Group_Cert_User_Level,
        CreatedAt, CreatedBy, RowVersion)
    SELECT @ID, @OpyId, @CntId, @DfnId, @FlowStatus, @Descr, @WfName, @Name, @UserReturnStep, @TableCode, @ItemCode,
        @ValueCode, @DOMID, @SesID, @DOMID, @LastModified_UserSerNum, @LastActionTaken, @SecondaryFlow, @T_ACL_Group, @T_ACL_User,
        @T_Group_Cert_Group_or_Individual, @SecondaryFlowID, @T_Group_Cert_Group_or_User, @T_Group_Cert_User_Level,
        @DOMID, @SesID, 0
    WHERE @TableName = 'MELRILIXAssignRule' AND NOT EXISTS (SELECT 1 FROM MELRILIXAssignRule WHERE ID = @ID);
END
GO
