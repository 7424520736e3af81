-- The help-desk database (Microsoft SQL Server, T-SQL). The SQL Server stand-in in stubs/SqlServer loads it too.

-- db3: request statuses (RequestStatusData). Code is what RequestStatusData.GetRequestStatusCode gives for a status number.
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

-- db3: help-desk requests (UserRequestDao). Times are unix seconds.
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

-- db3: files attached to a request (AttachmentRepository). RequestId = THDRequest.ID.
CREATE TABLE THDAttachment (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    Folder NVARCHAR(1),
    Url NVARCHAR(1),
    Description NVARCHAR(255),
    FileSize BIGINT,
    FileName NVARCHAR(50),
    TempPath NVARCHAR(20),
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

-- db3: notes of a request (RequestNote). RequestId = THDRequest.ID, AuthorId = TPerson.ID, StatusId = THDRequestStatus.ID.
CREATE TABLE THDRequestNote (
    ID INT NOT NULL PRIMARY KEY,
    OpyId INT,
    Title NVARCHAR(1),
    NoteType NVARCHAR(1),
    NoteText NVARCHAR(20),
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

-- db3: deputies (DeputyRepository): from ValidFrom to ValidTo (unix seconds of the days) DeputyId (TPerson.ID) takes the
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

-- db3: assign rules (AssignRuleData; column names as its plain SQL has them). Written through spMELRILIXRecordInsertUpdate.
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

-- db3: the contents the assign rules point at (MELRILIXAssignRule.CntId = MELRILIXContent.CntId).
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

-- db3: inserts a MELRILIX record, or updates it when its ID exists (AssignRuleData.InsertInTransaction passes the arguments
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
