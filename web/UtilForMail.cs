/*
 * Sends a notification e-mail to a user identified by number. SendMail asks Get_ToAddress for the
 * stored address and adds each ';'-separated part as a recipient. When no address is found, the
 * mail goes back to the configured sender with a marked subject. It then appends a do-not-reply
 * notice as HTML or plain text, copies FromAddress, and sends through an SmtpClient configured
 * from mailSettings.
 */
using System;
using System.Web;
using System.Data;
using System.Net.Mail;
    

public class UtilForMail
{
    public UtilForMail() { }

    /// <summary>
    /// FromAddress is trimmed without a null check, so pass "" rather than null to skip the copy.
    /// </summary>
    public static void SendMail(string FromAddress, string ToUserNo, string Subject, string Body, bool IsBodyHtml)
    {
        MailMessage message = new MailMessage();
        // .NET's MailMessage takes From from web.config's <smtp from>; Mono's leaves it null.
        if (message.From == null)
            message.From = new MailAddress(((System.Net.Configuration.SmtpSection)System.Configuration.ConfigurationManager.GetSection("system.net/mailSettings/smtp")).From);
        SmtpClient smtp = new SmtpClient();

        string ToAddress = Get_ToAddress(ToUserNo);

        if (ToAddress.Trim().Length > 0)
        {
            foreach (string Address in ToAddress.Split(';'))
                message.To.Add(new MailAddress(Address));      
        }
        else
        {
            message.To.Add(message.From);
            Subject = "[Receiver Email Address Not Found] " + Subject;
        }

        string notice = "Please do not respond to this e-mail message, this box is not monitored. If you have a question please forward it to the SAM 3 Questions e-mail box. ";
        // A plain-text mail gets the notice as text, since it would show the markup as it is.
        Body += IsBodyHtml ? "<br/><html><body><table table style=\"font-size: 11px; font-family:Verdana; color:red; font-style:italic\" >" +
                "<tr><td>" + notice + "</td></tr></table></body></html>" : "\r\n\r\n" + notice;


        message.IsBodyHtml = IsBodyHtml;
        message.Subject = Subject;
        message.Body = Body;

        // The test compares against the whole joined To string, so a sender listed among several
        // recipients is still copied.
        if (FromAddress.Trim().Length > 0 && FromAddress != ToAddress)
            message.CC.Add(FromAddress);

        using (message)
        using (smtp)
            smtp.Send(message);
    }

    /// <summary>
    /// Returns "" on any exception. When no row matches, Read returns false and the column lookup
    /// throws, which the catch also turns into "".
    /// </summary>
    static string Get_ToAddress(string ToUserNo)
    {
        try
        {
            string mySql = "Select EmailAddress From smart.sam_Master_UserList Where UserNo = @UserNo";
            string MyConnectionString = PhoenixUtils.MyConnectionString;
            System.Data.SqlClient.SqlConnection MyConnection = new System.Data.SqlClient.SqlConnection(MyConnectionString);
            System.Data.SqlClient.SqlCommand MyCommand = new System.Data.SqlClient.SqlCommand(mySql, MyConnection);
            MyCommand.Connection.Open();
            MyCommand.Parameters.AddWithValue("@UserNo", ToUserNo);

            using (MyConnection)
            using (System.Data.SqlClient.SqlDataReader MyReader = MyCommand.ExecuteReader(CommandBehavior.CloseConnection))
            {
                MyReader.Read();

                return MyReader["EmailAddress"].ToString();
            }
        }
        catch (Exception ex)
        {
            return "";
        }
    }
}
