/*
 * Answers the pages' lookups on periodicities, entry types, journals, subscriptions, issues, book
 * counts, employees and projects. Each lookup is a single SQL query through Db that comes back as
 * a DataTable, or as a two-table DataSet for the projects, and is null on a database error. The
 * journal queries share JournalFilter, so the department, entry type and periodicity must be
 * passed first, as @p0 to @p2, and any further value starts at @p3.
 */
using System.Data;

namespace NsCAPDAL
{
    public class CAPEmpDAL
    {
        // @p0 department, @p1 entry type, @p2 periodicity: a 0 (the "-Select-" rows) leaves the filter out.
        const string JournalFilter = " AND (@p0 = 0 OR j.DepartmentId = @p0) AND (@p1 = '0' OR j.EntryCode = @p1) AND (@p2 = 0 OR j.Periodicity = @p2)";

        public DataTable GetPeriodicities()
        {
            return Db.Table("SELECT SerialNo, Periodicity FROM Periodicities ORDER BY SerialNo");
        }

        public DataTable ShowEntryTypes(char entryKind)
        {
            return Db.Table("SELECT EntryCode, EntryDescription FROM EntryTypes WHERE EntryKind = @p0 ORDER BY EntryDescription", entryKind.ToString());
        }

        // coverage: 'I' national, 'F' international, 'A' both.
        public DataTable SearchJournalTitles(int deptId, string entryType, int periodicity, char coverage)
        {
            // coverage is @p3, after the three filter values. 'I' keeps journals with at least one
            // subscription marked 'I', and 'A' also keeps journals with no subscription at all.
            return Db.Table("SELECT JournalId, JournalName FROM Journals j WHERE (@p3 = 'A' OR EXISTS (SELECT 1 FROM Subscriptions s " +
                "WHERE s.JournalId = j.JournalId AND s.IndOrForeign = @p3))" + JournalFilter + " ORDER BY JournalName",
                deptId, entryType, periodicity, coverage.ToString());
        }

        public DataTable GetSubscriptions(int deptId, int periodicity, int journalId, string entryType, char coverage)
        {
            // journalId and coverage follow the filter values as @p3 and @p4. The JOIN brings in
            // Journals as j so that JournalFilter's j columns resolve.
            return Db.Table("SELECT s.SerialNo, s.FromPrd, s.ToPrd, s.Amount, s.GenOrTech, s.IndOrForeign FROM Subscriptions s " +
                "JOIN Journals j ON j.JournalId = s.JournalId WHERE s.JournalId = @p3 AND (@p4 = 'A' OR s.IndOrForeign = @p4)" +
                JournalFilter + " ORDER BY s.SerialNo", deptId, entryType, periodicity, journalId, coverage.ToString());
        }

        public DataTable GetJournalsBySubscription(int serialNo)
        {
            return Db.Table("SELECT JDate, Volume, SerialNo, Accessories, NoOfAccessories, Cost, ReceivedBy, RcvdDate " +
                "FROM JournalIssues WHERE SubscriptionNo = @p0 ORDER BY JDate", serialNo);
        }

        public DataTable ShowYearwiseData(int fromYear, int toYear, string reportType)
        {
            // BETWEEN includes both years. With three 2010 books, two of them sharing a title, the
            // 2010 row gives NoOfTitles 2 and NoOfVolumes 3.
            return Db.Table("SELECT PurchaseYear AS XAxisCaption, COUNT(DISTINCT Title) AS NoOfTitles, COUNT(*) AS NoOfVolumes " +
                "FROM Books WHERE PurchaseYear BETWEEN @p0 AND @p1 GROUP BY PurchaseYear ORDER BY PurchaseYear", fromYear, toYear);
        }

        public DataTable ShowDepartmentwiseData()
        {
            // The inner join drops books whose DepartmentId matches no department, and grouping by
            // id keeps two departments of the same name apart.
            return Db.Table("SELECT d.DepartmentName AS XAxisCaption, COUNT(DISTINCT b.Title) AS NoOfTitles, COUNT(*) AS NoOfVolumes " +
                "FROM Books b JOIN Departments d ON d.DepartmentId = b.DepartmentId GROUP BY d.DepartmentId ORDER BY d.DepartmentName");
        }

        // empType 'A' takes present and relieved staff; staffType 'T' teaching staff. The page passes 0 for
        // the third argument, which no column here stands for.
        public DataTable GetEmployeesListVELTEVIO(int deptId, char empType, int option, char staffType)
        {
            return Db.Table("SELECT EmployeeId, EmployeeName, EmpType AS emptype FROM Employees WHERE DepartmentId = @p0 " +
                "AND (@p1 = 'A' OR EmpType = @p1) AND StaffType = @p2 ORDER BY EmployeeName", deptId, empType.ToString(), staffType.ToString());
        }

        // [0] the projects of that course, batch, branch and type; [1] the students of that course, branch
        // and batch with their project of that type, if any.
        public DataSet GetProjectsList(int courseId, int batch, int branchId, char projectType)
        {
            // The two statements, split by the semicolon, fill Tables[0] and Tables[1]. The LEFT
            // JOIN keeps projects whose guide is not an employee, with a null name. A student with
            // no project of the type gets a null ProjectId, and one with several gets the first
            // row SQLite's subquery returns, from any course or batch.
            return Db.Fill("SELECT p.ProjectId, p.ProjectName, p.GuideId, e.EmployeeName, e.DepartmentId, p.SubmitInLibrary, " +
                "p.ReportFileExt, p.projecttype, p.accno FROM Projects p LEFT JOIN Employees e ON e.EmployeeId = p.GuideId " +
                "WHERE p.CourseId = @p0 AND p.Batch = @p1 AND p.BranchId = @p2 AND p.projecttype = @p3 ORDER BY p.ProjectId;" +
                "SELECT s.StudentId, s.RollNo, s.StudentName, (SELECT ps.ProjectId FROM ProjectStudents ps JOIN Projects p " +
                "ON p.ProjectId = ps.ProjectId WHERE ps.StudentId = s.StudentId AND p.projecttype = @p3) AS ProjectId " +
                "FROM Students s WHERE s.CourseId = @p0 AND s.Batch = @p1 AND s.BranchId = @p2 ORDER BY s.RollNo",
                courseId, batch, branchId, projectType.ToString());
        }
    }
}
