CREATE TABLE Departments (DepartmentId INTEGER PRIMARY KEY, DepartmentName TEXT NOT NULL);
CREATE TABLE Periodicities (SerialNo INTEGER PRIMARY KEY, Periodicity TEXT NOT NULL);
-- EntryKind: 'J' for journals
CREATE TABLE EntryTypes (EntryCode TEXT PRIMARY KEY, EntryDescription TEXT NOT NULL, EntryKind TEXT NOT NULL);
CREATE TABLE Journals (JournalId INTEGER PRIMARY KEY, JournalName TEXT NOT NULL, DepartmentId INTEGER, EntryCode TEXT, Periodicity INTEGER);
-- GenOrTech: 'G' general, 'T' technical; IndOrForeign: 'I' national, 'F' international
CREATE TABLE Subscriptions (SerialNo INTEGER PRIMARY KEY, JournalId INTEGER NOT NULL, FromPrd TEXT, ToPrd TEXT, Amount NUMERIC, GenOrTech TEXT, IndOrForeign TEXT);
CREATE TABLE JournalIssues (SubscriptionNo INTEGER NOT NULL, JDate TEXT, Volume TEXT, SerialNo TEXT, Accessories TEXT, NoOfAccessories INTEGER, Cost NUMERIC, ReceivedBy TEXT, RcvdDate TEXT);
CREATE TABLE Books (AccessionNo INTEGER PRIMARY KEY, Title TEXT NOT NULL, DepartmentId INTEGER, PurchaseYear INTEGER);
CREATE TABLE Courses (CourseId INTEGER PRIMARY KEY, CourseName TEXT NOT NULL);
CREATE TABLE Branches (BranchId INTEGER PRIMARY KEY, CourseId INTEGER NOT NULL, Branch TEXT NOT NULL);
-- EmpType: 'P' present, 'R' relieved; StaffType: 'T' teaching
CREATE TABLE Employees (EmployeeId INTEGER PRIMARY KEY, EmployeeName TEXT NOT NULL, DepartmentId INTEGER, EmpType TEXT, StaffType TEXT);
CREATE TABLE Students (StudentId INTEGER PRIMARY KEY, RollNo TEXT, StudentName TEXT, CourseId INTEGER, BranchId INTEGER, Batch INTEGER);
-- projecttype: 'P' main project, 'M' mini project
CREATE TABLE Projects (ProjectId INTEGER PRIMARY KEY, ProjectName TEXT NOT NULL, CourseId INTEGER, BranchId INTEGER, ProgramId INTEGER, GuideId INTEGER, Batch INTEGER, ReportFileExt TEXT, SubmitInLibrary INTEGER NOT NULL DEFAULT 0, projecttype TEXT, accno TEXT);
CREATE TABLE ProjectStudents (ProjectId INTEGER NOT NULL, StudentId INTEGER NOT NULL);
