/*
 * Builds a journal subscription report page. On first load, it fills the department, periodicity
 * and entry-type drop-downs, each with a leading placeholder of value 0, and points their onchange
 * at a client script. The page class is registered for Ajax, so client scripts can call three
 * server methods that each return an HTML fragment as a string. FillTitles returns a list box of
 * journal titles for the chosen filters. SearchSubscriptions returns a table of matching
 * subscriptions with a Details link per row, and ShowDetails returns the journals recorded under
 * one subscription.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using NsCAPDAL;
using System.Text;

public class Library_journalreport : System.Web.UI.Page
{
    protected DropDownList ddlDept;
    protected DropDownList ddlEntry;
    protected DropDownList ddlPeriodicity;
    /// <summary>
    /// Each method that uses this field assigns a new CAPEmpDAL before using it, so no method
    /// depends on another having run first.
    /// </summary>
    private CAPEmpDAL objEmp;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Sits outside the IsPostBack check, so the registration happens on every request, not
        // only the first.
        Ajax.Utility.RegisterTypeForAjax(typeof(Library_journalreport));

        if (!IsPostBack)
        {
            // The body element belongs to the master page, so it is looked up there; if the master
            // has no MasterBody control, the onload hook is skipped and the page still loads.
            HtmlGenericControl body = (HtmlGenericControl)Master.FindControl("MasterBody");
            if (body != null)
            {
                body.Attributes.Add("onload", "_onBodyLoad()");
            }

           CAPAdminDAL objAdmin = new CAPAdminDAL();
           DataTable dt = objAdmin.GetDepartments(0);
            DataRow row;
            if (dt != null)
            {
                // Inserting at index 0 makes the placeholder the first item, so an untouched list
                // posts value 0. If the data layer returns null, the list stays unbound, but its
                // onchange handler below is still attached.
                row = dt.NewRow();
                row["DepartmentId"] = 0;
                row["DepartmentName"] = "-Select-";
                dt.Rows.InsertAt(row, 0);
                ddlDept.DataTextField = "DepartmentName";
                ddlDept.DataValueField = "DepartmentId";
                ddlDept.DataSource = dt;
                ddlDept.DataBind();
            }
            // All three drop-downs call the same _fillTitles script, so changing any one filter
            // refreshes the title list.
            ddlDept.Attributes.Add("onchange", "_fillTitles()");
            objEmp = new CAPEmpDAL();
            dt = objEmp.GetPeriodicities();
            if (dt != null)
            {
                row = dt.NewRow();
                row["SerialNo"] = 0;
                row["Periodicity"] = "- Select -";
                dt.Rows.InsertAt(row, 0);

                ddlPeriodicity.DataTextField = "Periodicity";
                ddlPeriodicity.DataValueField = "SerialNo";
                ddlPeriodicity.DataSource = dt;
                ddlPeriodicity.DataBind();
            }
            ddlPeriodicity.Attributes.Add("onchange", "_fillTitles()");

            dt = objEmp.ShowEntryTypes('J');
            if (dt != null)
            {
                row = dt.NewRow();
                row["EntryCode"] = 0;
                row["EntryDescription"] = "-Select-";
                dt.Rows.InsertAt(row, 0);
                ddlEntry.DataTextField = "EntryDescription";
                ddlEntry.DataValueField = "EntryCode";
                ddlEntry.DataSource = dt;
                ddlEntry.DataBind();
            }
            ddlEntry.Attributes.Add("onchange", "_fillTitles()");
        }
    }

    [Ajax.AjaxMethod()]
    public string SearchSubscriptions(int DeptId, int Periodicity,int TitleId,
        string EntryTypeValue, string EntryTypeText,string Title, string coverage)
    {
        StringBuilder sb = new StringBuilder();
        objEmp = new CAPEmpDAL();

        // Convert.ToChar throws if coverage is null or is not exactly one character long, so the
        // client must send a single-character coverage code.
        DataTable dtable=objEmp.GetSubscriptions(DeptId,Periodicity,TitleId,EntryTypeValue,Convert.ToChar(coverage));
        if (dtable != null)
        {
            sb.Append("<div><table width='85%' class='popupTable' cellspacing='0' cellpadding='2'>");
            // Title and EntryTypeText arrive from the caller and are HTML-encoded before being
            // placed in the header row.
            sb.Append("<tr><td colspan='7' class='gvHeaderStyle'>" + HttpUtility.HtmlEncode(Title) + "( " + HttpUtility.HtmlEncode(EntryTypeText) + " ) Subscriptions</td></tr>");
            sb.Append("<tr class='gvHeaderStyle'><td style='width:5%'>Sl.No</td><td style='width:15%'>From</td><td style='width:15%'>To</td>" +
                "<td style='width:10%' align='right'>Price</td>"+
                "<td align='left' style='width:20%'>Magazine Type</td><td align='left' style='width:20%'>National/International</td><td>Details</td>");

            sb.Append("</tr>");
            // i numbers rows from 1 and also serves as the emptiness test: if it is still 1 after
            // the loop, no rows came back and the no-data row is added.
            int i = 1;
            foreach (DataRow drow in dtable.Rows)
            {
                sb.Append("<tr>");
                sb.Append("<td>" + i + "</td>");
                 sb.Append("<td>" + HttpUtility.HtmlEncode(drow["FromPrd"].ToString()) + "</td>");
                 sb.Append("<td>" + HttpUtility.HtmlEncode(drow["ToPrd"].ToString()) + "</td>");
                  sb.Append("<td align='right'>" + HttpUtility.HtmlEncode(drow["Amount"].ToString()) + "</td>");
                 // Any GenOrTech value other than "G", including an empty one, is shown as
                 // Technical; likewise, any IndOrForeign value other than "I" is shown as
                 // International.
                 sb.Append("<td align='left'>" + (drow["GenOrTech"].ToString() == "G" ? "General" : "Technical") + "</td>");
                 sb.Append("<td align='left'>" + (drow["IndOrForeign"].ToString() == "I" ? "National " : "International ") + HttpUtility.HtmlEncode(EntryTypeText) + "</td>");
                 // The row's SerialNo is written directly into that row's client _showDetails
                 // call.
                 sb.Append("<td><a href='#' style='text-decoration:none' onclick='_showDetails(" + drow["SerialNo"].ToString() + ")'>Details</a></td>");
                sb.Append("</tr>");
                i++;
            }
            if (i == 1)
            {
                sb.Append("<tr><td colspan='7'><span class='style24'>No data found !</span></td></tr>");
            }
            sb.Append("<tr><td colspan='7'><input type='button' value='Back' class='buttonStyle' onclick='_showSearch()'/></td></tr>");
            sb.Append("</table></div>");
        }
        else
        {
            // A null table from the data layer is reported as a database error, which is different
            // from an empty table, reported above as no data.
            sb.Append("<span class='style24'>Sorry, database error !</span>");
        }
        return sb.ToString();
    }

    [Ajax.AjaxMethod()]
    public string ShowDetails(int SlNo, string Title, string EntryType)
    {
        StringBuilder sb = new StringBuilder();
        objEmp = new CAPEmpDAL();
        // The table header uses the Title and EntryType passed by the caller, not values read from
        // the database.
        DataTable dtable = objEmp.GetJournalsBySubscription(SlNo);
        if (dtable != null)
        {
                int i = 1;
        sb.Append("<table width='85%' class='popupTable' cellspacing='1' cellpadding='2'>");
        sb.Append("<tr class='gvHeaderStyle'><td colspan='9'>" + HttpUtility.HtmlEncode(Title) + " ("+HttpUtility.HtmlEncode(EntryType)+") subscription joournals</td></tr>");
        sb.Append("<tr class='gvHeaderStyle'><td style='width:5%'>Sl.No</td><td align='left' style='width:15%'>Journal Date</td>");
        sb.Append("<td style='width:10%'>Volume</td><td style='width:10%'>Serial.No</td><td align='left' style='width:15%'>Accessories</td>");
        sb.Append("<td style='width:10%'>No.of.Access</td><td align='right' style='width:10%'>Cost</td><td align='left' style='width:10%'>Recvd.By</td><td align='left'>Rcvd.Date</td>");

        sb.Append("</tr>");
        foreach (DataRow drow in dtable.Rows)
        {
            sb.Append("<tr>");
            sb.Append("<td>" + i + "</td>");
            sb.Append("<td align='left'>" + HttpUtility.HtmlEncode(drow["JDate"].ToString()) + "</td>");
            sb.Append("<td>" + HttpUtility.HtmlEncode(drow["Volume"].ToString()) + "</td>");
             sb.Append("<td>" + HttpUtility.HtmlEncode(drow["SerialNo"].ToString()) + "</td>");
             // The known two-letter accessory codes are replaced by readable names; any other
             // value, including an empty one, is shown unchanged.
             string s = drow["Accessories"].ToString();
             if (s == "AC")
                 s = "Audio Casette";
             else if (s == "FP")
                 s = "Floppy";
             else if (s == "VC")
                 s = "Video Casette";

            sb.Append("<td>" + HttpUtility.HtmlEncode(s) + "</td>");
            sb.Append("<td>" + HttpUtility.HtmlEncode(drow["NoOfAccessories"].ToString()) + "</td>");
            sb.Append("<td align='right'>" + HttpUtility.HtmlEncode(drow["Cost"].ToString()) + "</td>");
            sb.Append("<td align='left'>" + HttpUtility.HtmlEncode(drow["ReceivedBy"].ToString()) + "</td>");
            sb.Append("<td align='left'>" + HttpUtility.HtmlEncode(drow["RcvdDate"].ToString()) + "</td>");

            sb.Append("</tr>");
            i++;
        }
  
            sb.Append("<tr><td colspan='9'>");
            // Back clears the details area and shows the subscriptions panel again. This relies on
            // the client page defining divDetails, divSubscriptions and ResizeIFrame.
            sb.Append("<input type='button' value='Back' class='buttonStyle' onclick=\"divDetails.innerHTML='';divSubscriptions.style.display='block';ResizeIFrame();\"/>&nbsp;");
            sb.Append("<input type='button' value='Search' class='buttonStyle' onclick='_showSearch()'/>&nbsp;");

            sb.Append("</td></tr>");
            sb.Append("</table>");
        }
        else
        {
            sb.Append("<span class='style24'>Sorry, database error !</span>");
        }
        
        return sb.ToString();
    }

    [Ajax.AjaxMethod()]
    public string FillTitles(int deptId, int periodicity, string entryType, string coverage)
    {
        StringBuilder sb = new StringBuilder();
        // The select tag is opened before the query, so a null table or zero rows still returns a
        // complete, empty list box with id ddlTitle.
        sb.Append("<select id='ddlTitle' size='10' style='width:95%'>");
        objEmp = new CAPEmpDAL();
        // char.Parse throws for a null coverage string or one whose length is not exactly one.
        DataTable dt = objEmp.SearchJournalTitles(deptId, entryType, periodicity, char.Parse(coverage));
        if (dt != null)
        {
            foreach (DataRow dr in dt.Rows)
            {
                sb.Append("<option value='" + HttpUtility.HtmlEncode(dr["JournalId"].ToString()) + "'>" + HttpUtility.HtmlEncode(dr["JournalName"].ToString())
                    + "</option>");
            }
        }
        sb.Append("</select>");
        return sb.ToString();
    }
}
