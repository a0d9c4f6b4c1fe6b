/*
 * Builds a collapsible navigation menu for a signed-in user and uses it to drive a frame in the
 * parent page. On the first request Page_Load checks the session user number and calls buildTree,
 * which reads menu rows from a stored procedure and nests them into a TreeView of up to three
 * levels. Leaf entries carry a URL tagged with MenuTitle. Clicking one loads that URL into the
 * parent page's iframe_Main and logs the access with a browser label from getAgent, while clicking
 * any other node opens or closes it.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class CM1002 : System.Web.UI.Page
{
    /// <summary>
    /// The skin is set here because SkinID is only honoured before the theme is applied, which
    /// happens in PreInit; the length check keeps Substring from throwing on short host names.
    /// </summary>
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        //Change theme depending on the host (which server are we using)
        if (HttpContext.Current.Request.Url.Host.Length >= 15 && HttpContext.Current.Request.Url.Host.Substring(0, 15) == "sam3.healthcare")
        {
            //It's Production theme
            this.tv_Menu.SkinID = "production";
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // A missing session value converts to 0, so visitors without a user number are sent to
            // the sign-in page.
            if (Convert.ToInt32(Session["SamUserNo"]) > 0)
            {
                if (!IsPostBack)
                {
                    // The tree is built only once, and postbacks reuse it from view state.
                    this.buildTree();
                }
            }
            else
            {
                Response.Redirect("CM1001.aspx");
            }
        }
        catch (Exception)
        {
            Response.Redirect("CM1001.aspx");
        }
    }

    protected void tv_Menu_OnSelectedNodeChanged(object sender, EventArgs e)
    {
        // Only leaf nodes and Logout hold a value containing MenuTitle, because buildTree gives
        // them a URL and gives headings their plain text.
        if (tv_Menu.SelectedValue.Contains("MenuTitle"))
        {
            // The timestamp makes each URL unique, so selecting the same entry again still reloads
            // the frame.
            Response.Write("<script> parent.document.getElementById('iframe_Main').src='" + HttpUtility.JavaScriptStringEncode(tv_Menu.SelectedValue
                + "&dt=" + DateTime.Now.ToString()) + "'; </script>");

            // Entries mentioning disguise or pbc are logged only when the host is at least 15
            // characters long and does not start with the production prefix.
            if ((!tv_Menu.SelectedValue.ToLower().Contains("disguise") 
                && !tv_Menu.SelectedValue.ToLower().Contains("pbc"))
                || (HttpContext.Current.Request.Url.Host.Length >= 15 && HttpContext.Current.Request.Url.Host.Substring(0, 15) != "sam3.healthcare"))
            {
                string[] strParamName = new string[3];
                strParamName[0] = "UserNo";
                strParamName[1] = "MenuTitle";
                strParamName[2] = "Browser";

                string[] strParamValue = new string[3];
                strParamValue[0] = Session["SamUserNo"].ToString();
                strParamValue[1] = tv_Menu.SelectedValue;
                strParamValue[2] = getAgent();

                PhoenixUtils.sub_StoredProcedure_NonQuery("sys_LogAccess", strParamName, strParamValue);
            }
        }
        else
        {
            if (tv_Menu.SelectedNode.Expanded.GetValueOrDefault(false) == true)
            {
                tv_Menu.SelectedNode.Collapse();
            }
            else
            {
                tv_Menu.SelectedNode.Expand();
            }
        }

        // Clearing the selection lets the same node raise SelectedNodeChanged on its next click.
        tv_Menu.SelectedNode.Selected = false;
    }

    private void buildTree()
    {
        string strConn = PhoenixUtils.MyConnectionString;
        SqlConnection conn = new SqlConnection(strConn);

        SqlDataAdapter mydataAdap = new SqlDataAdapter();
        DataSet mydataSet = new DataSet();

        mydataAdap.SelectCommand = new SqlCommand("smart.sam3_MyMenu_List", conn);
        mydataAdap.SelectCommand.CommandType = CommandType.StoredProcedure;
        mydataAdap.SelectCommand.Parameters.Add("@SAMUserNo", SqlDbType.Int).Value = Convert.ToInt32(Session["SAMUserNo"]);

        mydataAdap.Fill(mydataSet);

        this.tv_Menu.Nodes.Clear();

        TreeNode tn = new TreeNode();

        TreeNode currParentNode = tn;
        TreeNode temp_tn;

        int currLow = 0;
        int depth = 0;

        int count = 0;
        String tempUrl;

        // Columns used are 1 (zero means a top-level heading), 2 (text), 4 (icon file) and 5
        // (URL). Only the first row becomes the root.
        foreach (DataRow dr in mydataSet.Tables[0].Rows)
        {
            if (count == 0)
            {
                depth = 0;
            }
            else if (int.Parse(dr[1].ToString()) == 0)
            {
                depth = 1;
            }
            else
            {
                depth = 2;
            }

            temp_tn = new TreeNode();
            temp_tn.Text = dr[2].ToString();
            temp_tn.Value = dr[5].ToString();
            temp_tn.Expanded = false;

            if (depth == 0 || (temp_tn.Text == "Audit" || temp_tn.Text == "Report" || temp_tn.Text == "Analytics"))
            {
                temp_tn.Expanded = true;
            }
            
            if ((depth != 1 && depth != 0) || temp_tn.Text == "Logout")
            {
                if (dr[5].ToString().IndexOf("?") > 0)
                {
                    tempUrl = dr[5].ToString() + "&MenuTitle=" + dr[2].ToString();
                }
                else
                {
                    tempUrl = dr[5].ToString() + "?MenuTitle=" + dr[2].ToString();
                }
                temp_tn.Value = tempUrl;
            }
            else
            {
                temp_tn.Value = dr[2].ToString();
            }
            
            // Count is 1 for every row after the first, so all nodes except the root get an icon.
            if (count == 1)
            {
                temp_tn.ImageUrl = "~/Images/MenuIcon/" + dr[4].ToString();
            }

            count = 1;

            // Each node is placed relative to the previous node. For rows Root, A(1), A1(2),
            // A2(2), B(1): A becomes a child of Root, A1 a child of A, A2 a sibling of A1, and B
            // climbs from A2 to Root.
            if (depth > 0)
            {
                if (currLow < depth)
                {
                    currParentNode.ChildNodes.Add(temp_tn);
                }
                else if (currLow == depth)
                {
                    currParentNode.Parent.ChildNodes.Add(temp_tn);
                }
                else if (currLow > depth)
                {
                    findParentNode(currParentNode, (currLow - depth)).ChildNodes.Add(temp_tn);
                }
                currLow = depth;
                currParentNode = temp_tn;
            }
            else
            {
                // With an empty result set the blank node created above is the one added to the
                // tree.
                tn = temp_tn;
                currParentNode = tn;
                currLow = depth;
            }
        }

        tv_Menu.Nodes.Add(tn);
    }

    /// <summary>
    /// This walks up gap + 1 parents, which gives the parent of the node at the target level. From
    /// A2 with gap 1 it climbs two steps and reaches Root.
    /// </summary>
    private TreeNode findParentNode(TreeNode node, int gap)
    {
        TreeNode result = node;

        for (int i = 0; i <= gap; i++)
        {
            result = result.Parent;
        }

        return result;
    }

    private string getAgent()
    {
        string userAgent = Request.UserAgent;
        string Result = "";

        // The order matters because Edge agents also contain Chrome/ and Safari/, and Chrome
        // agents contain Safari/. Only the major version is kept, so Firefox/12.3 gives "Firefox :
        // 12". If no marker matches, an empty string is returned.
        if (userAgent.IndexOf("Edg/") > -1)
        {
            Result = "Edge : " + userAgent.Split(new[] { "Edg/" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("Edge/") > -1)
        {
            Result = "Edge : " + userAgent.Split(new[] { "Edge/" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("Chrome/") > -1)
        {
            Result = "Chrome : " + userAgent.Split(new[] { "Chrome/" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("Safari/") > -1)
        {
            Result = "Safari : " + userAgent.Split(new[] { "Safari/" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("Firefox/") > -1)
        {
            Result = "Firefox : " + userAgent.Split(new[] { "Firefox/" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("rv:") > -1)
        {
            Result = "Internet Explorer : " + userAgent.Split(new[] { "rv:" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("MSIE") > -1)
        {
            Result = "Internet Explorer : " + userAgent.Split(new[] { "MSIE" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("Other") > -1)
        {
            Result = "Other : " + userAgent.Split(new[] { "Other" }, StringSplitOptions.None)[1].Split('.')[0];
        }

        return Result;
    }
}
