-- Tables, views and procedures that the site's code and markup call (T-SQL, GO batches).
-- Loaded at start by the SQL Server stand-in (stubs/SqlServer).

-- Users, sign-out journal, code lists -------------------------------------------------------
CREATE TABLE smart.sam_Master_UserList (
    UserNo INT NOT NULL PRIMARY KEY,
    UserName NVARCHAR(50) NOT NULL,
    FullName NVARCHAR(100) NOT NULL,
    EmailAddress NVARCHAR(200) NULL
);
GO
CREATE TABLE smart.sam_Journal_ControlledActivity (
    JournalNo INT IDENTITY(1,1) PRIMARY KEY,
    UserNo INT NOT NULL,
    DateLogout DATETIME NULL
);
GO
CREATE TABLE smart.sam_System_CodeList (
    CodeListNo INT IDENTITY(1,1) PRIMARY KEY,
    LookUpCategory NVARCHAR(50) NOT NULL,
    LookupCode NVARCHAR(20) NOT NULL,
    LookupTitle NVARCHAR(100) NOT NULL,
    Status BIT NOT NULL
);
GO
CREATE TABLE smart.p10_CodeList (
    LookUpCategory NVARCHAR(50) NOT NULL,
    LookupNo INT NOT NULL,
    LookUpTitle NVARCHAR(100) NOT NULL,
    SortOrder INT NOT NULL,
    CurrentStatus BIT NOT NULL
);
GO
CREATE TABLE Employee (
    EmployeeNo INT NOT NULL PRIMARY KEY,
    FullName NVARCHAR(100) NOT NULL,
    officeNo INT NOT NULL
);
GO
CREATE TABLE smart.sem_SampleAuditor (
    SampleNo INT NOT NULL,
    UserNo INT NOT NULL
);
GO
CREATE VIEW smart.sem_qry_SammpleAuditor AS
    SELECT s.SampleNo, u.UserNo, u.FullName
    FROM smart.sem_SampleAuditor s JOIN smart.sam_Master_UserList u ON u.UserNo = s.UserNo;
GO

-- Menus, access log, banners, maintenance ---------------------------------------------------
-- ParentNo: NULL for the tree's root row, 0 for a section, else the section's MenuNo.
-- AppNo: 0 both apps, 1 SAM3, 2 ACCLAIM. InMaintenance: still listed during maintenance.
CREATE TABLE smart.sam3_Menu (
    MenuNo INT NOT NULL PRIMARY KEY,
    ParentNo INT NULL,
    MenuTitle NVARCHAR(100) NOT NULL,
    SortOrder INT NOT NULL,
    MenuIcon NVARCHAR(100) NULL,
    MenuWebPage NVARCHAR(200) NULL,
    AppNo INT NOT NULL,
    InMaintenance BIT NOT NULL
);
GO
CREATE TABLE smart.sam3_UserMenu (
    UserNo INT NOT NULL,
    MenuNo INT NOT NULL
);
GO
-- The user's menu in display order: sections, each followed by its pages. The tree menu
-- (called with @SAMUserNo) also gets the root row first.
CREATE PROCEDURE smart.sam3_MyMenu_List
    @UserNo INT = NULL,
    @IsMaintenance BIT = 0,
    @SAMUserNo INT = NULL
AS
BEGIN
    SELECT m.MenuNo, m.ParentNo, m.MenuTitle, m.SortOrder, m.MenuIcon, m.MenuWebPage, m.AppNo
    FROM smart.sam3_Menu m
    LEFT JOIN smart.sam3_Menu p ON p.MenuNo = m.ParentNo
    WHERE ((m.ParentNo IS NULL AND @SAMUserNo IS NOT NULL)
           OR m.MenuNo IN (SELECT MenuNo FROM smart.sam3_UserMenu WHERE UserNo = COALESCE(@UserNo, @SAMUserNo)))
      AND (@IsMaintenance = 0 OR m.InMaintenance = 1)
    ORDER BY CASE WHEN m.ParentNo IS NULL THEN 0 ELSE 1 END,
             COALESCE(p.SortOrder, m.SortOrder),
             CASE WHEN m.ParentNo = 0 THEN 0 ELSE 1 END,
             m.SortOrder;
END
GO
CREATE TABLE smart.sys_AccessLog (
    AccessNo INT IDENTITY(1,1) PRIMARY KEY,
    UserNo INT NOT NULL,
    MenuTitle NVARCHAR(500) NULL,
    Browser NVARCHAR(100) NULL,
    AccessDate DATETIME NOT NULL
);
GO
CREATE PROCEDURE smart.sys_LogAccess
    @UserNo INT,
    @MenuTitle NVARCHAR(500),
    @Browser NVARCHAR(100)
AS
BEGIN
    INSERT INTO smart.sys_AccessLog (UserNo, MenuTitle, Browser, AccessDate)
    VALUES (@UserNo, @MenuTitle, @Browser, getdate());
END
GO
-- App: NULL for both apps. MenuNo: NULL for every menu. BannerType: Red, Yellow, Green or Blue.
CREATE TABLE smart.sys_Banner (
    BannerNo INT IDENTITY(1,1) PRIMARY KEY,
    BannerTitle NVARCHAR(100) NOT NULL,
    BannerMessage NVARCHAR(500) NOT NULL,
    BannerType NVARCHAR(10) NOT NULL,
    IsPersistent BIT NOT NULL,
    IsDismissible BIT NOT NULL,
    App NVARCHAR(10) NULL,
    MenuNo INT NULL,
    IsActive BIT NOT NULL
);
GO
CREATE PROCEDURE smart.sys_Banner_Transaction
    @Option NVARCHAR(20),
    @App NVARCHAR(10) = NULL,
    @MenuNo INT = NULL
AS
BEGIN
    SELECT BannerNo, BannerTitle, BannerMessage, BannerType, IsPersistent, IsDismissible
    FROM smart.sys_Banner
    WHERE @Option = 'GetBannerList' AND IsActive = 1
      AND (App IS NULL OR App = @App)
      AND (MenuNo IS NULL OR MenuNo = @MenuNo)
    ORDER BY BannerNo;
END
GO
CREATE TABLE smart.sys_Maintenance (
    MaintenanceNo INT IDENTITY(1,1) PRIMARY KEY,
    StartDate DATETIME NOT NULL,
    EndDate DATETIME NOT NULL,
    MaintenanceHtml NVARCHAR(2000) NOT NULL,
    MaintenanceJavascript NVARCHAR(2000) NULL
);
GO
-- One row (html, javascript) while a maintenance window is on.
CREATE PROCEDURE smart.sys_Maintenance_Transaction
    @UserNo INT
AS
BEGIN
    SELECT MaintenanceHtml, MaintenanceJavascript
    FROM smart.sys_Maintenance
    WHERE getdate() BETWEEN StartDate AND EndDate
    ORDER BY StartDate;
END
GO

-- Report months, buddy groups, E2E audit transfer -------------------------------------------
CREATE TABLE smart.sam3_ReportMonth (
    ReportMonth NVARCHAR(7) NOT NULL PRIMARY KEY,
    MonthTitle NVARCHAR(20) NOT NULL
);
GO
CREATE TABLE smart.sam3_TransferByLocation (
    TransferByLocationNo INT NOT NULL PRIMARY KEY,
    TransferByLocationTitle NVARCHAR(100) NOT NULL
);
GO
CREATE TABLE smart.sam3_BuddyGroup (
    GroupNo INT NOT NULL PRIMARY KEY,
    GroupTitle NVARCHAR(100) NOT NULL,
    TransferByLocationNo INT NOT NULL
);
GO
CREATE TABLE smart.sam3_BuddyGroupMember (
    GroupNo INT NOT NULL,
    AuditorNo INT NOT NULL
);
GO
-- An audit waits at its location until it is transferred to an auditor (AuditorNo set).
CREATE TABLE smart.sam3_E2E_Audit (
    AuditNo INT IDENTITY(1,1) PRIMARY KEY,
    ReportMonth NVARCHAR(7) NOT NULL,
    PlatformNo INT NOT NULL,
    TransferByLocationNo INT NOT NULL,
    GroupNo INT NULL,
    AuditorNo INT NULL,
    TransferredBy INT NULL,
    TransferDate DATETIME NULL
);
GO
CREATE PROCEDURE smart.sam3_E2E_TransferLocation_List
    @ReportMonth NVARCHAR(7),
    @PlatformNo INT
AS
BEGIN
    SELECT l.TransferByLocationNo, l.TransferByLocationTitle,
           SUM(CASE WHEN a.AuditorNo IS NULL THEN 1 ELSE 0 END) AS AuditsToTransfer,
           SUM(CASE WHEN a.AuditorNo IS NULL THEN 0 ELSE 1 END) AS AuditsTransferred
    FROM smart.sam3_TransferByLocation l
    JOIN smart.sam3_E2E_Audit a ON a.TransferByLocationNo = l.TransferByLocationNo
    WHERE a.ReportMonth = @ReportMonth AND a.PlatformNo = @PlatformNo
    GROUP BY l.TransferByLocationNo, l.TransferByLocationTitle
    ORDER BY l.TransferByLocationTitle;
END
GO
CREATE PROCEDURE smart.sam3_E2E_BuddyGroupMember_List
    @GroupNo INT,
    @ReportMonth NVARCHAR(7),
    @PlatformNo INT
AS
BEGIN
    SELECT m.AuditorNo, u.FullName,
           (SELECT COUNT(*) FROM smart.sam3_E2E_Audit a
            WHERE a.AuditorNo = m.AuditorNo AND a.ReportMonth = @ReportMonth AND a.PlatformNo = @PlatformNo) AS AuditsAssigned
    FROM smart.sam3_BuddyGroupMember m
    JOIN smart.sam_Master_UserList u ON u.UserNo = m.AuditorNo
    WHERE m.GroupNo = @GroupNo
    ORDER BY u.FullName;
END
GO
-- Moves @AuditTransfer waiting audits of the month, platform and location to the auditor, and
-- returns one line saying what it did.
CREATE PROCEDURE smart.sam3_E2E_Transfer
    @Transaction NVARCHAR(1),
    @PlatformNo INT,
    @AuditTransfer INT,
    @AuditorNo INT,
    @UserNo INT,
    @GroupNo INT,
    @TransferByLocationNo INT,
    @ReportMonth NVARCHAR(7)
AS
BEGIN
    UPDATE smart.sam3_E2E_Audit
    SET AuditorNo = @AuditorNo, GroupNo = @GroupNo, TransferredBy = @UserNo, TransferDate = getdate()
    WHERE @Transaction = 'T' AND AuditNo IN (
        SELECT a.AuditNo FROM smart.sam3_E2E_Audit a
        WHERE a.ReportMonth = @ReportMonth AND a.PlatformNo = @PlatformNo
          AND a.TransferByLocationNo = @TransferByLocationNo AND a.AuditorNo IS NULL
          AND (SELECT COUNT(*) FROM smart.sam3_E2E_Audit b
               WHERE b.ReportMonth = a.ReportMonth AND b.PlatformNo = a.PlatformNo
                 AND b.TransferByLocationNo = a.TransferByLocationNo AND b.AuditorNo IS NULL
                 AND b.AuditNo < a.AuditNo) < @AuditTransfer);
    SELECT CONCAT(@@ROWCOUNT, ' audit(s) transferred to ', FullName)
    FROM smart.sam_Master_UserList WHERE UserNo = @AuditorNo;
END
GO

-- Claims and their auditors (Assign audit, claim header) ------------------------------------
CREATE TABLE smart.sam3_Claim (
    UniqueClaimNo INT NOT NULL PRIMARY KEY,
    ClaimID NVARCHAR(30) NOT NULL,
    SampleTypeNo INT NOT NULL,
    ReportMonth NVARCHAR(7) NOT NULL,
    GroupNo INT NOT NULL,
    AuditorNo INT NULL,
    MemberName NVARCHAR(100) NULL,
    ClaimAmount FLOAT NULL,
    ClaimStatus NVARCHAR(20) NULL
);
GO
-- The claims of a sample type and month (and claim ID, when given); @ReturnMessage is '100'
-- when more than 100 claims match.
CREATE PROCEDURE smart.sam3_AssignAudit_ClaimList
    @SampleTypeNo INT,
    @ReportMonth NVARCHAR(7),
    @ClaimID NVARCHAR(30) = NULL,
    @ReturnMessage NVARCHAR(10) OUTPUT
AS
BEGIN
    SELECT c.UniqueClaimNo, c.ClaimID, c.GroupNo, g.GroupTitle, c.MemberName, u.FullName AS AuditorName, c.ClaimStatus
    FROM smart.sam3_Claim c
    LEFT JOIN smart.sam3_BuddyGroup g ON g.GroupNo = c.GroupNo
    LEFT JOIN smart.sam_Master_UserList u ON u.UserNo = c.AuditorNo
    WHERE c.SampleTypeNo = @SampleTypeNo AND c.ReportMonth = @ReportMonth
      AND (@ClaimID IS NULL OR c.ClaimID LIKE CONCAT('%', @ClaimID, '%'))
    ORDER BY c.ClaimID;
    SET @ReturnMessage = (SELECT CASE WHEN COUNT(*) > 100 THEN '100' ELSE '' END
                          FROM smart.sam3_Claim c
                          WHERE c.SampleTypeNo = @SampleTypeNo AND c.ReportMonth = @ReportMonth
                            AND (@ClaimID IS NULL OR c.ClaimID LIKE CONCAT('%', @ClaimID, '%')));
END
GO

-- Questions to SME ---------------------------------------------------------------------------
CREATE TABLE smart.tfk_Team (
    TeamNo INT NOT NULL PRIMARY KEY,
    TeamTitle NVARCHAR(100) NOT NULL
);
GO
CREATE TABLE smart.tfk_TeamUser (
    TeamNo INT NOT NULL,
    UserNo INT NOT NULL
);
GO
-- A question has no ParentQANo; a reply holds its question's QANo.
CREATE TABLE smart.tfk_SMEQA (
    QANo INT IDENTITY(1,1) PRIMARY KEY,
    UniqueClaimNo NVARCHAR(30) NOT NULL,
    AuditStageNo INT NOT NULL,
    JobGroupNo INT NOT NULL,
    ParentQANo INT NULL,
    Title NVARCHAR(200) NOT NULL,
    Comments NVARCHAR(2000) NULL,
    TeamNo INT NULL,
    ToUserNo INT NULL,
    CreatedBy INT NULL,
    CreatedDate DATETIME NOT NULL
);
GO
CREATE TABLE smart.tfk_SMEQA_File (
    FileNo INT IDENTITY(1,1) PRIMARY KEY,
    UniqueClaimNo NVARCHAR(30) NOT NULL,
    FileName NVARCHAR(200) NOT NULL,
    FileContent VARBINARY(max) NOT NULL
);
GO

-- Library example ----------------------------------------------------------------------------
CREATE PROCEDURE smart.example_AuditorSummary
AS
BEGIN
    SELECT u.UserNo, u.FullName,
           (SELECT COUNT(*) FROM smart.sam3_E2E_Audit a WHERE a.AuditorNo = u.UserNo) AS Audits,
           (SELECT COUNT(*) FROM smart.sam3_Claim c WHERE c.AuditorNo = u.UserNo) AS Claims,
           0 AS Errors,
           (SELECT SUM(ClaimAmount) FROM smart.sam3_Claim c WHERE c.AuditorNo = u.UserNo) AS Amount
    FROM smart.sam_Master_UserList u
    ORDER BY u.UserNo;
END
GO
CREATE PROCEDURE smart.example_AuditorDetail
    @UserNo INT
AS
BEGIN
    SELECT UserNo, UserName, FullName, EmailAddress FROM smart.sam_Master_UserList WHERE UserNo = @UserNo;
END
GO
CREATE PROCEDURE smart.example_CodeList
    @Category NVARCHAR(50)
AS
BEGIN
    SELECT LookupTitle, LookupCode FROM smart.sam_System_CodeList WHERE LookUpCategory = @Category AND Status = 1;
END
GO
CREATE PROCEDURE smart.example_P10List
    @Category NVARCHAR(50)
AS
BEGIN
    SELECT LookUpTitle AS LookupTitle, LookupNo FROM smart.p10_CodeList
    WHERE LookUpCategory = @Category AND CurrentStatus = 1 ORDER BY SortOrder;
END
GO
CREATE PROCEDURE smart.example_ClaimFigures
AS
BEGIN
    SELECT ClaimID, CONCAT('$', ClaimAmount) AS Amount, ClaimAmount AS Paid,
           CONCAT(ROUND(100.0 * ClaimAmount / (SELECT SUM(ClaimAmount) FROM smart.sam3_Claim), 1), '%') AS Share
    FROM smart.sam3_Claim
    ORDER BY ClaimID;
END
GO
