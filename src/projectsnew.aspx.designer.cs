public partial class Library_projectsnew
{
    protected global::System.Web.UI.WebControls.DropDownList ddlCourse;
    protected global::System.Web.UI.WebControls.DropDownList ddlDept;
    protected global::System.Web.UI.WebControls.DropDownList ddlBatch;
}
