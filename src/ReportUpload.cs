using System.IO;
using System.Web;
using System.Web.SessionState;

// upload.ashx: saves the projects page's chosen report file as TempPhotos/PR_<SessionID><ext>, where
// SaveProject looks for it.
public class ReportUpload : IHttpHandler, IRequiresSessionState
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        HttpPostedFile file = context.Request.Files[0];
        // A session keeps its ID only once something is stored in it; SaveProject needs this one.
        context.Session["ReportFile"] = file.FileName;
        file.SaveAs(context.Server.MapPath("~/TempPhotos/PR_" + context.Session.SessionID + Path.GetExtension(file.FileName)));
    }
}
