// Stand-in for the Ajax library (Ajax.dll), which no registry serves here: only the members the site
// calls, and the handler they need (registered in src/web.config for ajax/*.ashx).
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Compilation;
using System.Web.SessionState;
using System.Web.UI;

namespace Ajax
{
    /// <summary>
    /// Only None and Read exist here, while the Ajax library also offers ReadWrite. In this stub
    /// only a Read method gets session access, read-only, through SessionReadHandler, and every
    /// other call runs without a session.
    /// </summary>
    public enum HttpSessionStateRequirement { None, Read }

    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxMethod : Attribute
    {
        public readonly HttpSessionStateRequirement Session;

        public AjaxMethod() { }

        public AjaxMethod(HttpSessionStateRequirement session)
        {
            Session = session;
        }
    }

    public static class Utility
    {
        // Adds to the current page the script that defines the type's proxy object.
        public static void RegisterTypeForAjax(Type type)
        {
            Page page = (Page)HttpContext.Current.Handler;
            page.ClientScript.RegisterClientScriptInclude(type, type.FullName, page.ResolveUrl("~/ajax/" + type.FullName + ".ashx"));
        }
    }

    // ajax/TYPE.ashx: a GET answers the proxy script; a POST with ?m=METHOD runs that method with the
    // form fields a0, a1, ... as its arguments and answers the string it returns.
    public class AjaxHandlerFactory : IHttpHandlerFactory
    {
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            Type type = BuildManager.GetType(VirtualPathUtility.GetFileName(url).Replace(".ashx", ""), true);
            MethodInfo method = requestType == "POST" ? type.GetMethod(context.Request.QueryString["m"] ?? "") : null;
            AjaxMethod ajax = method == null ? null : (AjaxMethod)Attribute.GetCustomAttribute(method, typeof(AjaxMethod));
            if (method != null && ajax == null)
                throw new HttpException(404, "Not an Ajax method");
            return ajax != null && ajax.Session == HttpSessionStateRequirement.Read
                ? new SessionReadHandler(type, method) : new AjaxHandler(type, method);
        }

        public void ReleaseHandler(IHttpHandler handler) { }
    }

    public class AjaxHandler : IHttpHandler
    {
        const string CallScript = "function _ajaxCall(url,args){var x=new XMLHttpRequest(),n=args.length-1,b=[];" +
            "for(var i=0;i<n;i++)b.push('a'+i+'='+encodeURIComponent(args[i]));x.open('POST',url,true);" +
            "x.setRequestHeader('Content-Type','application/x-www-form-urlencoded');" +
            "x.onload=function(){args[n](x.responseText);};x.send(b.join('&'));}\n";

        readonly Type type;
        readonly MethodInfo method;

        public AjaxHandler(Type type, MethodInfo method)
        {
            this.type = type;
            this.method = method;
        }

        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            if (method == null)
            {
                StringBuilder sb = new StringBuilder(CallScript + "var " + type.FullName + "={");
                foreach (MethodInfo m in type.GetMethods())
                {
                    if (Attribute.IsDefined(m, typeof(AjaxMethod)))
                        sb.Append(m.Name + ":function(){_ajaxCall('" + context.Request.FilePath + "?m=" + m.Name + "',arguments);},");
                }
                context.Response.ContentType = "text/javascript";
                context.Response.Write(sb.Append("};"));
                return;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            for (int i = 0; i < args.Length; i++)
                args[i] = Convert.ChangeType(context.Request.Form["a" + i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
            context.Response.ContentType = "text/plain";
            context.Response.Write(method.Invoke(Activator.CreateInstance(type), args));
        }
    }

    public class SessionReadHandler : AjaxHandler, IReadOnlySessionState
    {
        public SessionReadHandler(Type type, MethodInfo method) : base(type, method) { }
    }
}
