-- The help-desk database (Microsoft SQL Server, T-SQL). The SQL Server stand-in in stubs/SqlServer loads it too.

-- db2: request categories (RequestCategoryStore). Code is the tag a mail subject may carry; Keyword a text that picks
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

-- db2: request priorities (RequestPriorityData). Code is the tag a mail subject may carry; CategoryID limits the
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

-- db2: business-hours calendars (RequestPriorityData.AddBusinessMinutes, reached through THDRequestCategory.CalendarID).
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
    DataType NVARCHAR(20) NULL,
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
