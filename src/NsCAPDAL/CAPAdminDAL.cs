/*
 * Reads the department, course and branch lists and saves academic projects with their student
 * lists in the SQLite database, every statement going through Db. The read methods hand back Db's
 * table or set, which is null when the database fails. The save methods instead catch the database
 * error and return its message, with "" meaning success, so callers check the string rather than
 * expect an exception.
 */
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace NsCAPDAL
{
    public class CAPAdminDAL
    {
        // All departments for 0, else the one department.
        public DataTable GetDepartments(int departmentId)
        {
            return Db.Table("SELECT DepartmentId, DepartmentName FROM Departments WHERE @p0 = 0 OR DepartmentId = @p0 ORDER BY DepartmentName", departmentId);
        }

        // The page passes false, which no column here stands for.
        public DataTableCollection GetCourses(bool option)
        {
            DataSet ds = Db.Fill("SELECT CourseId, CourseName FROM Courses ORDER BY CourseName");
            return ds == null ? null : ds.Tables;
        }

        /// <summary>
        /// Returns the whole DataSet with the branches as Tables[0], or null on a database error.
        /// </summary>
        public DataSet GetBranches(int courseId)
        {
            return Db.Fill("SELECT BranchId, Branch FROM Branches WHERE CourseId = @p0 ORDER BY Branch", courseId);
        }

        // Inserts the project when projectId is 0, else updates it, and makes the rows of students (their
        // StudentId) its students; option, which the page passes as 0, no column here stands for.
        // Returns "" or the error's message.
        public string InsertUpdateAcademicProject(int projectId, string projectName, int courseId, int branchId, int programId,
            int option, int guideId, DataTable students, int batch, string reportFileExt, out int newProjectId,
            char projectType, string accno)
        {
            newProjectId = projectId;
            try
            {
                using (SqliteConnection con = Db.Open())
                using (SqliteTransaction tr = con.BeginTransaction())
                {
                    // One array serves both statements: the INSERT reads @p0 to @p8 and only the
                    // UPDATE uses projectId, as @p9 in its WHERE, so new fields must keep these
                    // positions.
                    object[] values = { projectName, courseId, branchId, programId, guideId, batch, reportFileExt, projectType.ToString(), accno, projectId };
                    if (projectId == 0)
                    {
                        Db.Command(con, "INSERT INTO Projects (ProjectName, CourseId, BranchId, ProgramId, GuideId, Batch, ReportFileExt, projecttype, accno) " +
                            "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)", values).ExecuteNonQuery();
                        // last_insert_rowid gives the rowid of the row just inserted on this same
                        // connection, which is why it runs on con and not through Db's own
                        // connections.
                        newProjectId = Convert.ToInt32(Db.Command(con, "SELECT last_insert_rowid()").ExecuteScalar());
                    }
                    else
                    {
                        Db.Command(con, "UPDATE Projects SET ProjectName = @p0, CourseId = @p1, BranchId = @p2, ProgramId = @p3, GuideId = @p4, " +
                            "Batch = @p5, ReportFileExt = @p6, projecttype = @p7, accno = @p8 WHERE ProjectId = @p9", values).ExecuteNonQuery();
                    }
                    // The student list is replaced, not merged: an empty students table leaves the
                    // project with none, and a StudentId listed twice is inserted twice.
                    Db.Command(con, "DELETE FROM ProjectStudents WHERE ProjectId = @p0", newProjectId).ExecuteNonQuery();
                    foreach (DataRow row in students.Rows)
                    {
                        Db.Command(con, "INSERT INTO ProjectStudents (ProjectId, StudentId) VALUES (@p0, @p1)", newProjectId, row["StudentId"]).ExecuteNonQuery();
                    }
                    // Without this Commit, disposing the transaction rolls every statement back,
                    // so a failure anywhere changes nothing; only SqliteException is caught, and
                    // other errors reach the caller.
                    tr.Commit();
                }
                return "";
            }
            catch (SqliteException ex)
            {
                return ex.Message;
            }
        }

        // Marks the comma-separated projects (a trailing comma allowed) submitted in the library.
        public string UpdateProjectsStatus(string projectIds)
        {
            try
            {
                using (SqliteConnection con = Db.Open())
                {
                    // Each id is updated on its own with no transaction, so ids updated before a
                    // failing one stay marked; "1,2," gives ids 1 and 2.
                    foreach (string id in projectIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        Db.Command(con, "UPDATE Projects SET SubmitInLibrary = 1 WHERE ProjectId = @p0", id).ExecuteNonQuery();
                    }
                }
                return "";
            }
            catch (SqliteException ex)
            {
                return ex.Message;
            }
        }
    }
}
