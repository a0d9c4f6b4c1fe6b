<%-- Stand-in for the application's sign-in page, which is not part of this project: a user
     number from smart.sam_Master_UserList signs in (Session SAMUserNo and SAMUserName). --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data.SqlClient" %>
<script runat="server">
    protected void bt_SignIn_Click(object sender, EventArgs e)
    {
        using (SqlConnection conn = new SqlConnection(PhoenixUtils.MyConnectionString))
        {
            SqlCommand cmd = new SqlCommand("SELECT FullName FROM smart.sam_Master_UserList WHERE UserNo = @UserNo", conn);
            int userNo;
            cmd.Parameters.AddWithValue("@UserNo", int.TryParse(tb_UserNo.Text.Trim(), out userNo) ? userNo : 0);
            conn.Open();
            object fullName = cmd.ExecuteScalar();
            if (fullName == null)
            {
                lbl_Message.Text = "Unknown user number.";
                return;
            }
            Session["SAMUserNo"] = userNo;
            Session["SAMUserName"] = fullName.ToString();
            Response.Redirect("DashboardPage.aspx");
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        <h3>Sign in</h3>
        User number: <asp:TextBox ID="tb_UserNo" runat="server" />
        <asp:Button ID="bt_SignIn" runat="server" Text="Sign in" OnClick="bt_SignIn_Click" />
        <asp:Label ID="lbl_Message" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
