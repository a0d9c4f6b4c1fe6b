/*
 * Records a logout time for the session's user, then ends that user's server session,
 * forms-authentication login and browser-side state. Page_Load calls UpdateLogoutTime on a first
 * request; it inserts a journal row, clears cookies and session, sends a script and ends the
 * response.
 */
using System;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class CM0002 : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Only the initial request records a logout; postbacks skip it.
        if (!IsPostBack)
        {
            UpdateLogoutTime();
        }
    }
    /// <summary>
    /// This method is used to update the date time when inne past session is expired. - Date Time stored in sam_Journal_ControlledActivity table.
    /// </summary>
    protected void UpdateLogoutTime()
    {
        // A null, empty or "0" user number means no signed-in user, so nothing is written and the
        // page renders normally.
        if (Session["SAMUserNo"] != null && Session["SAMUserNo"].ToString() != "" && Session["SAMUserNo"].ToString() != "0")
        {
            // getdate() takes the timestamp from the database server's clock, not the web
            // server's.
            string strSQL = "Insert Into smart.sam_Journal_ControlledActivity (UserNo, DateLogout) Values ( @UserNo, getdate() )";
            string conString = PhoenixUtils.MyConnectionString;

            SqlConnection objSQLConn1 = new SqlConnection(conString);
            SqlCommand myCommand1 = new SqlCommand(strSQL, objSQLConn1);

            myCommand1.Parameters.Add(new SqlParameter("@UserNo", SqlDbType.Int, 32));
            myCommand1.Parameters["@UserNo"].Value = Session["SamUserNo"].ToString();

            // Disposing closes the connection even when the insert fails.
            using (objSQLConn1)
            {
                myCommand1.Connection.Open();
                myCommand1.ExecuteNonQuery();
                myCommand1.Connection.Close();
            }

            // Queued cookies are cleared before the expired "app" cookie is added below, so that
            // cookie is still sent.
            Response.Cookies.Clear();
            Session.Abandon();
            FormsAuthentication.SignOut();
            if (Request.Cookies["app"] != null)
            {
                HttpCookie myCookie = new HttpCookie("app");
                // An expiry in the past makes the browser delete the cookie.
                myCookie.Expires = DateTime.Now.AddDays(-1d);
                Response.Cookies.Add(myCookie);
            }
            // The script empties the browser's sessionStorage and then replaces the page body with
            // a logout message.
            Response.Write("<script> sessionStorage.clear(); setTimeout(()=>{document.body.innerHTML = 'You have been logged out.';},1) </script>");
            // Ending the response here stops the page's own markup from being rendered after the
            // script.
            Response.End();
        }
    }
}
