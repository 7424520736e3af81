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
