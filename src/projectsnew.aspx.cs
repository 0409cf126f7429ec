/*
 * Serves a page for recording academic projects by course, branch and batch, with most work done
 * by methods the browser calls through Ajax.Utility. On the first request, Page_Load fills the
 * course and department lists from CAPAdminDAL, builds a list of six recent batch years, and
 * attaches client-side handlers to changes. The Ajax methods return HTML fragments. FillBranches
 * and FillFaculty build select elements, and ShowData returns a projects table and a students
 * table joined by '~'. SaveProject stores a project with its student links and then moves an
 * uploaded report from a temp folder into the reports folder. UpdateProjectStatus passes project
 * ids on to CAPAdminDAL.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using NsCAPDAL;

public partial class Library_projectsnew : System.Web.UI.Page
{
    /// <summary>
    /// Every method that uses these fields assigns a new instance first.
    /// </summary>
    private CAPEmpDAL objEmp = null;
    private CAPAdminDAL objAdmin = null;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, including postbacks, so the members marked Ajax.AjaxMethod stay
        // callable from script.
        Ajax.Utility.RegisterTypeForAjax(typeof(Library_projectsnew)); 

        if (!IsPostBack)
        {
            objAdmin = new CAPAdminDAL();

            #region -coiurese -
            // Only the first table returned by GetCourses is bound.
            DataTable dtCourses = (objAdmin.GetCourses(false))[0];
            DataRow dr;
            if (dtCourses != null)
            {
                // The placeholder row uses id 0. The Ajax methods treat 0 as no selection through
                // their courseId > 0 and deptId > 0 checks.
                dr = dtCourses.NewRow();
                dr["CourseId"] = 0;
                dr["CourseName"] = "-Select-";
                dtCourses.Rows.InsertAt(dr, 0);
                ddlCourse.DataTextField = "CourseName";
                ddlCourse.DataValueField = "CourseId";
                ddlCourse.DataSource = dtCourses;
                ddlCourse.DataBind();
            }
            #endregion

            DataTable dtDept = objAdmin.GetDepartments(0);
            if (dtDept != null)
            {
                dr = dtDept.NewRow();
                dr["DepartmentId"] = 0;
                dr["DepartmentName"] = "-Select-";
                dtDept.Rows.InsertAt(dr, 0);
                ddlDept.DataTextField = "DepartmentName";
                ddlDept.DataValueField = "DepartmentId";
                ddlDept.DataSource = dtDept;
                ddlDept.DataBind();
            }

            ddlBatch.Items.Add(new ListItem("-Select-", "0"));

            // The loop adds six years: if the current year is Y, the list runs from Y down to Y -
            // 5.
            int year = (General.ConvertUTCTimeToIndianTime()).Year;
            for (int i = 0; i <= 5; i++)
            {
                ddlBatch.Items.Add(new ListItem(year.ToString(), year.ToString()));
                year = year - 1;
            }

            #region --set event handlers-
            // The body onload handler is attached only when the master page exposes a MasterBody
            // control.
            HtmlGenericControl divMasterBody = (HtmlGenericControl)this.Master.FindControl("MasterBody");
            if (divMasterBody != null)
            {
                divMasterBody.Attributes.Add("onload", "_onBodyLoad()");
            }
            ddlCourse.Attributes.Add("onchange", "_fillBranches()");
            ddlDept.Attributes.Add("onchange", "_fillFaculty()");
            ddlBatch.Attributes.Add("onchange", "_clearData()");

            #endregion
        }
    }

	/// <summary>
	/// Arguments reach GetProjectsList in the order course, batch, branch. char.Parse throws unless
	/// projecttype is exactly one character.
	/// </summary>
	[Ajax.AjaxMethod()]
    public string ShowData(int courseId, int branchId, int batch, string projecttype)
    {
        StringBuilder sbResult = new StringBuilder();
        objEmp = new CAPEmpDAL();
        DataSet ds = objEmp.GetProjectsList(courseId, batch, branchId, char.Parse(projecttype));
        // Anything other than exactly two tables produces only the error span, without the '~'
        // separator.
        if (ds != null && ds.Tables.Count == 2)
        {
            DataTable dtProjects = ds.Tables[0];
            DataTable dtStudents = ds.Tables[1];

            bool submit = false;
            if (dtProjects.Rows.Count > 0)
            {
                sbResult.Append("<table width='100%' class='popupTable' cellspacing='0' id='tblProjects'>");
                sbResult.Append("<tr class='gvHeaderStyle' align='left'><td style='width:30%'>Title</td><td style='width:30%'>Guide</td><td style='width:10%'>Submit In Library</td><td>Edit</td></tr>");

                int rowIndex = 1;
                foreach (DataRow dr in dtProjects.Rows)
                {
                    sbResult.Append("<tr align='left'>");
                    // Title attributes carry the department id, guide id, report file extension
                    // and project id, so script can read them back from the rendered cells.
                    sbResult.Append("<td title='" + dr["DepartmentId"].ToString() + "'>" + HttpUtility.HtmlEncode(dr["ProjectName"].ToString()) + "</td>");
                    sbResult.Append("<td title='" + dr["GuideId"].ToString() + "'>" + dr["EmployeeName"].ToString() + "</td>");
                    submit = Convert.ToBoolean(dr["SubmitInLibrary"]);
                    // Projects already submitted get a checked, disabled box, so only unsubmitted
                    // ones can be ticked. The box's title holds the ProjectId.
                    sbResult.Append("<td title='" + dr["ReportFileExt"].ToString() + "' ><input type='checkbox' " + (submit ? "checked='checked' disabled='disabled'" : "") + @" title='" + dr["ProjectId"].ToString() + "'/></td>");
                    // The row index starts at 1 because the header row comes first. accno is
                    // encoded for a JavaScript string and then for the HTML attribute, because it
                    // sits inside the onclick value.
                    sbResult.Append(@"<td><span class='spanLink' onclick=""_onEditClick(" + rowIndex + "," + dr["ProjectId"].ToString() + ",'" + dr["projecttype"].ToString() + "','" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(dr["accno"].ToString())) + @"')"">Edit</span></td>");
                    sbResult.Append("</tr>");
                    rowIndex++;
                }
                sbResult.Append("</table>");
                submit = true; // this will true if atleast one project has already been submitted
            }

            // The separator is added even when there are no projects, so the client can always
            // split the result into a projects part and a students part.
            sbResult.Append("~");

            if (dtStudents.Rows.Count > 0)
            {
                sbResult.Append("<table width='100%' class='popupTable' cellspacing='0' id='tblStudents'>");
                sbResult.Append("<tr class='gvHeaderStyle' align='left'><td style='width:5%'></td><td style='width:20%'>Roll.No</td><td style='width:30%'>Student Name</td></tr>");

                int projectId;
                foreach (DataRow dr in dtStudents.Rows)
                {
                    projectId = 0;
                    // Students with no linked project get 0, which leaves their row title 0 and
                    // their checkbox enabled.
                    if (dr["ProjectId"] != DBNull.Value)
                    {
                        projectId = System.Convert.ToInt32(dr["ProjectId"]);
                    }

                    sbResult.Append("<tr" + " title='" + projectId + "'>");
                    // The checkbox title carries the StudentId that the client collects.
                    sbResult.Append("<td><input type='checkbox' " + (projectId > 0 ? "checked='checked' disabled='disabled'" : "") + @" title='" + dr["StudentId"].ToString() + "'/></td>");
                    sbResult.Append("<td>" + dr["RollNo"].ToString() + "</td>");
                    sbResult.Append("<td>" + dr["StudentName"].ToString() + "</td>");
                    sbResult.Append("</tr>");
                }
                sbResult.Append("</table>");
            }
            else
            {
                sbResult.Append("<span class='style24'>No students !</span>");
            }
        }
        else
        {
            sbResult.Append("<span class='style24'>Sorry, database error !</span>");
        }
        return sbResult.ToString();
    }
	
	[Ajax.AjaxMethod()]
    public string FillBranches(int courseId)
    {
        StringBuilder sbResult = new StringBuilder();
        objAdmin = new CAPAdminDAL();
        // The placeholder option has value 0. When courseId is 0 or negative, the select contains
        // only that option.
        sbResult.Append("<select id='ddlBranch' onchange='_clearData()'><option value='0'>-Select-</option>");
        if (courseId > 0)
        {
            DataSet ds = objAdmin.GetBranches(courseId);
            if (ds != null)
            {
                // Only the first table of the returned DataSet is read.
                DataTable dt = ds.Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    sbResult.Append("<option value='" + dr["BranchId"].ToString() + "'>" + dr["Branch"].ToString() + "</option>");
                }
            }
        }
        sbResult.Append("</select>");
        return sbResult.ToString();
    }
	
	[Ajax.AjaxMethod()]
    public string FillFaculty(int deptId)
    {
        StringBuilder sbResult = new StringBuilder();
        sbResult.Append("<select id='ddlGuide'><option value='0'>-Select-</option>");
        if (deptId > 0)
        {
            objEmp = new CAPEmpDAL();
            DataTable dt = objEmp.GetEmployeesListVELTEVIO(deptId, 'A', 0, 'T');
            if (dt != null)
            {
                //populate permanent employees first
                DataRow[] rows = dt.Select("emptype='P'");
                sbResult.Append("<optgroup label='Present Staff'>");
                foreach (DataRow dr in rows)
                {
                    sbResult.Append("<option value='" + dr["EmployeeId"].ToString() + "'>" + dr["EmployeeName"].ToString() + "</option>");
                }
                sbResult.Append("</optgroup>");

                // Rows whose emptype is neither P nor R appear in neither group. Both groups are
                // emitted even when empty.
                rows = dt.Select("emptype='R'");
                sbResult.Append("<optgroup label='Relieved Staff'>");
                foreach (DataRow dr in rows)
                {
                    sbResult.Append("<option value='" + dr["EmployeeId"].ToString() + "'>" + dr["EmployeeName"].ToString() + "</option>");
                }
                sbResult.Append("</optgroup>");
            }
        }
        sbResult.Append("</select>");
        return sbResult.ToString();
    }

    /// <summary>
    /// Read access to session state is requested because the temp report file name is built from
    /// Session.SessionID.
    /// </summary>
    [Ajax.AjaxMethod(Ajax.HttpSessionStateRequirement.Read)]
    public string SaveProject(int projectId, string projectTitle, string strIds, int courseId, int branchId, int empId, int batch, string reportFileExt, string oldFileExt ,string projecttype,string accno)
    {
        objAdmin = new CAPAdminDAL();
        projectTitle = General.ToProperCase(projectTitle);
        // Entries take the form projectId-studentId and are joined by commas.
        string[] idsArray = strIds.Split(',');
        DataTable dt = new DataTable();
        dt.Columns.Add("ProjectId", System.Type.GetType("System.Int32"));
        dt.Columns.Add("StudentId", System.Type.GetType("System.Int32"));
        string[] arrID;
        // The loop stops before the last split element. For example, '0-5,0-7,' yields two rows,
        // (0,5) and (0,7), and the empty piece after the trailing comma is ignored. A malformed
        // entry makes int.Parse throw.
        for (int i = 0; i < idsArray.Length - 1; i++)
        {
            DataRow dr = dt.NewRow();
            arrID = idsArray[i].Split('-');
            dr["ProjectId"] = int.Parse(arrID[0]);
            dr["StudentId"] = int.Parse(arrID[1]);
            dt.Rows.Add(dr);
        }

        int programId = 0;
        // Course 1 maps to program 7, and every other course passes 0.
        if (courseId == 1) programId = 7;

        int newProjectId = 0;

        // An empty return string means the save succeeded. newProjectId is filled by the call and
        // names the report file.
        string retVal = objAdmin.InsertUpdateAcademicProject(projectId, projectTitle, courseId, branchId, programId, 0, empId, dt, batch, reportFileExt, out newProjectId, char.Parse(projecttype),accno);
        // File handling runs only after a successful save when a report extension was supplied.
        if (retVal == "" && reportFileExt != "")
        {
            string tempFolder = HttpContext.Current.Server.MapPath("..//TempPhotos");
            string reportsFolder = HttpContext.Current.Server.MapPath("..//ProjectReports");
            // With extension .pdf and new id 42, the temp file PR_ followed by the session id and
            // .pdf becomes PR42.pdf in the reports folder.
            string filename = tempFolder + "/PR_" + Session.SessionID + reportFileExt;
            string newfilename = reportsFolder + "/PR" + newProjectId + reportFileExt;

            // Both names must resolve directly inside their folders, so an extension that carries
            // path segments is refused. A missing temp file skips the move and still returns the
            // success value.
            if (IsDirectlyInFolder(tempFolder, filename) && IsDirectlyInFolder(reportsFolder, newfilename) && System.IO.File.Exists(filename))
            {
                try
                {
                    // Copy overwrites an existing report for the same id, and the temp file is
                    // removed only after the copy succeeds.
                    System.IO.File.Copy(filename, newfilename, true);
                    System.IO.File.Delete(filename);
                    // When the extension has changed, the report stored under the old extension is
                    // deleted so that one report file remains per project.
                    if (oldFileExt != "" && reportFileExt != oldFileExt)
                    {
                        filename = reportsFolder + "/PR" + newProjectId + oldFileExt;
                        if (IsDirectlyInFolder(reportsFolder, filename) && System.IO.File.Exists(filename))
                        {
                            System.IO.File.Delete(filename);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The I/O error text replaces the success value, although the database save
                    // has already happened.
                    retVal = ex.Message;
                }
            }
        }
        return retVal;
    }

    /// <summary>
    /// Resolves both arguments to full paths, trims trailing separators from the folder, and
    /// compares it case-insensitively with the parent directory of the path. For example,
    /// folder/PR5.pdf passes, while folder/sub/PR5.pdf or ../PR5.pdf fails. Any exception from the
    /// path APIs returns false.
    /// </summary>
    private static bool IsDirectlyInFolder(string folder, string path)
    {
        try
        {
            string baseDir = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            return string.Equals(dir, baseDir, StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception)
        {
            return false;
        }
    }
	
	/// <summary>
	/// The id string is passed through unchanged, and the DAL's result string is returned as it is.
	/// </summary>
	[Ajax.AjaxMethod()]
    public string UpdateProjectStatus(string strProjectIds)
    {
        objAdmin = new CAPAdminDAL();
        return objAdmin.UpdateProjectsStatus(strProjectIds);
    }
}
