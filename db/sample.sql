-- Sample rows: users to sign in as (1 has both apps, 2 only SAM3), their menus, one banner,
-- report months, platforms, a location with a buddy group of two auditors, claims and SME
-- questions for claim C1001. No maintenance window.
INSERT INTO smart.sam_Master_UserList (UserNo, UserName, FullName, EmailAddress) VALUES
    (1, 'asmith', 'Alice Smith', 'alice.smith@example.com'),
    (2, 'bjones', 'Bob Jones', 'bob.jones@example.com'),
    (3, 'cwhite', 'Carol White', 'carol.white@example.com');
GO
INSERT INTO smart.sam_System_CodeList (LookUpCategory, LookupCode, LookupTitle, Status) VALUES
    ('Platform', '1', 'Facets', 1),
    ('Platform', '2', 'QNXT', 1),
    ('SampleType', '1', 'Random', 1),
    ('SampleType', '2', 'Targeted', 1),
    ('SampleType', '3', 'Retired', 0),
    ('Region', 'E', 'East', 1),
    ('Region', 'W', 'West', 1);
GO
INSERT INTO smart.p10_CodeList (LookUpCategory, LookupNo, LookUpTitle, SortOrder, CurrentStatus) VALUES
    ('Priority', 1, 'Low', 3, 1),
    ('Priority', 2, 'Medium', 2, 1),
    ('Priority', 3, 'High', 1, 1),
    ('Priority', 4, 'Obsolete', 4, 0);
GO
INSERT INTO Employee (EmployeeNo, FullName, officeNo) VALUES
    (501, 'Dan Brown', 1),
    (502, 'Eve Green', 1),
    (503, 'Frank Black', 2);
GO
INSERT INTO smart.sem_SampleAuditor (SampleNo, UserNo) VALUES (7, 2), (7, 3), (8, 1);
GO
INSERT INTO smart.sam3_Menu (MenuNo, ParentNo, MenuTitle, SortOrder, MenuIcon, MenuWebPage, AppNo, InMaintenance) VALUES
    (100, NULL, 'SAM3', 0, NULL, 'DashboardPage.aspx', 0, 1),
    (1, 0, 'Audit', 1, 'audit.png', NULL, 0, 0),
    (11, 1, 'E2E Audit Transfer', 1, NULL, 'CM1018.aspx', 1, 0),
    (12, 1, 'Assign Audit', 2, NULL, 'AssignAudit.aspx', 1, 0),
    (13, 1, 'Claim Audit Assignment', 3, NULL, 'AssignAudit.aspx', 2, 0),
    (2, 0, 'Library', 2, 'library.png', NULL, 0, 0),
    (21, 2, 'Control Examples', 1, NULL, 'Example.aspx?UC=C1001&AS=1&JT=20&VM=Edit', 0, 0),
    (99, 0, 'Logout', 99, NULL, 'SessionClear.aspx', 0, 1);
GO
INSERT INTO smart.sam3_UserMenu (UserNo, MenuNo) VALUES
    (1, 1), (1, 11), (1, 12), (1, 13), (1, 2), (1, 21), (1, 99),
    (2, 1), (2, 11), (2, 12), (2, 2), (2, 21), (2, 99);
GO
INSERT INTO smart.sys_Banner (BannerTitle, BannerMessage, BannerType, IsPersistent, IsDismissible, App, MenuNo, IsActive) VALUES
    ('Reminder:', 'November audits close on the 15th.', 'Yellow', 0, 1, NULL, NULL, 1);
GO
INSERT INTO smart.sam3_ReportMonth (ReportMonth, MonthTitle) VALUES
    ('2026-10', 'October 2026'),
    ('2026-11', 'November 2026');
GO
INSERT INTO smart.sam3_TransferByLocation (TransferByLocationNo, TransferByLocationTitle) VALUES
    (1, 'Chicago Claims Center');
GO
INSERT INTO smart.sam3_BuddyGroup (GroupNo, GroupTitle, TransferByLocationNo) VALUES
    (10, 'Chicago Team A', 1);
GO
INSERT INTO smart.sam3_BuddyGroupMember (GroupNo, AuditorNo) VALUES (10, 2), (10, 3);
GO
INSERT INTO smart.sam3_E2E_Audit (ReportMonth, PlatformNo, TransferByLocationNo) VALUES
    ('2026-11', 1, 1), ('2026-11', 1, 1), ('2026-11', 1, 1), ('2026-11', 1, 1), ('2026-11', 1, 1),
    ('2026-11', 2, 1), ('2026-11', 2, 1);
GO
INSERT INTO smart.sam3_Claim (UniqueClaimNo, ClaimID, SampleTypeNo, ReportMonth, GroupNo, AuditorNo, MemberName, ClaimAmount, ClaimStatus) VALUES
    (1001, 'C1001', 1, '2026-11', 10, 2, 'John Doe', 1250.5, 'Open'),
    (1002, 'C1002', 1, '2026-11', 10, 3, 'Mary Major', 320, 'Open'),
    (1003, 'C1003', 1, '2026-11', 10, NULL, 'Richard Roe', 88.25, 'New'),
    (1004, 'C1004', 2, '2026-11', 10, 2, 'Jane Poe', 45, 'Open');
GO
INSERT INTO smart.tfk_Team (TeamNo, TeamTitle) VALUES (1, 'Pricing'), (2, 'Coding');
GO
INSERT INTO smart.tfk_TeamUser (TeamNo, UserNo) VALUES (1, 1), (1, 3), (2, 2);
GO
INSERT INTO smart.tfk_SMEQA (UniqueClaimNo, AuditStageNo, JobGroupNo, ParentQANo, Title, Comments, TeamNo, ToUserNo, CreatedBy, CreatedDate) VALUES
    ('C1001', 1, 1, NULL, 'Allowed amount', 'Which fee schedule applies to this claim?', 1, 3, 2, '2026-11-20 09:30:00'),
    ('C1001', 1, 1, 1, 'Allowed amount', 'The 2026 commercial schedule.', NULL, NULL, 3, '2026-11-20 11:00:00');
GO
INSERT INTO smart.tfk_SMEQA_File (UniqueClaimNo, FileName, FileContent) VALUES
    ('C1001', 'fee-schedule.txt', 0x466565207363686564756C65);
GO
