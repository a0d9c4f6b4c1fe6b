/*
 * Sends a control tree to the browser as a download, either as HTML named .xls or as HTML named
 * .doc wrapped in Word landscape page styles. Both first run PrepareControlForExport. That method
 * removes menus, buttons, validators, progress indicators and some labels, and turns input and
 * link controls into plain text. Each method clears the response, writes the file and ends the
 * response, so it must be the last step of a request.
 */
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public class UtilsForPages
{
	public UtilsForPages()
	{
	}

    public static void PageToExcel(Control control, string FileName)
    {
        // Clear drops any markup already buffered, so the download holds only the rendered
        // control.
        HttpContext.Current.Response.Clear();
        HttpContext.Current.Response.AddHeader("content-disposition", string.Format("attachment; filename={0}.xls", FileName));
        HttpContext.Current.Response.ContentType = "application/vnd.ms-excel";
        StringWriter sw = new StringWriter();
        HtmlTextWriter htw = new HtmlTextWriter(sw);
        // Flattening changes the live control tree before it is rendered.
        PrepareControlForExport(control);
        control.RenderControl(htw);
        HttpContext.Current.Response.Write(sw.ToString());
        HttpContext.Current.Response.End();
    }

    public static void PageToWordwithLandscape(Control control, string FileName)
    {
        HttpContext.Current.Response.Clear();
        HttpContext.Current.Response.AddHeader("content-disposition", string.Format("attachment; filename={0}.doc", FileName));
        HttpContext.Current.Response.ContentType = "application/vnd.ms-word";
        StringWriter sw = new StringWriter();
        HtmlTextWriter htw = new HtmlTextWriter(sw);
        PrepareControlForExport(control);
        control.RenderControl(htw);
        // Word reads the @page Section1 rule, which sets an 11 by 8.5 inch landscape sheet with
        // half-inch margins. The rule applies to content inside the Section1 div that wraps the
        // rendered markup.
        HttpContext.Current.Response.Write("<html xmlns:x='urn:schemas-microsoft-com:office:word'>" +
                                            "<head>" +
                                            "<style>" +
                                            "@page" +
                                            "    {mso-page-border-surround-header:no;" +
                                            "    mso-page-border-surround-footer:no;}" +
                                            "@page Section1" +
                                            "    {size:11.0in 8.5in;" +
                                            "    mso-page-orientation:landscape;" +
                                            "    margin:.5in .5in .5in .5in;" +
                                            "    mso-header-margin:.5in;" +
                                            "    mso-footer-margin:.5in;" +
                                            "    mso-paper-source:0;}" +
                                            "div.Section1" +
                                            "    {page:Section1;}" +
                                            "</style>" +
                                            "</head>" +                                                            
                                            "<body>" +
                                            " <div class=Section1>");
        // The rendered control goes inside the Section1 div opened above, and the next write
        // closes the div and the body.
        HttpContext.Current.Response.Write(sw.ToString());
        HttpContext.Current.Response.Write("</div></body>");
        HttpContext.Current.Response.End();
    }

    private static void PrepareControlForExport(Control control)
    {
        for (int i = 0; i < control.Controls.Count; i++)
        {
            Control current = control.Controls[i];
            int count = control.Controls.Count;
            if (current.Visible)
            {
                if (current is CustomValidator) 
                {
                    control.Controls.Remove(current);
                }

                // An UpdateProgress matches no branch below, so it is dropped without a
                // replacement and i is stepped back.
                if (current is UpdateProgress)  
                {
                    control.Controls.Remove(current);
                }


                if (current is LinkButton)
                {
                    control.Controls.Remove(current);
                    // Links whose CommandArgument is "HideInExcel" or "Exclude" are removed
                    // without leaving text. Any other link leaves its Text.
                    if (((LinkButton)current).CommandArgument != "HideInExcel" 
                      && ((LinkButton)current).CommandArgument != "Exclude")
                    {
                        control.Controls.AddAt(i, new LiteralControl(((LinkButton)current).Text));
                    }
                }
                else if (current is ImageButton)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((ImageButton)current).AlternateText));
                }
                else if (current is HyperLink)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((HyperLink)current).Text));
                }
                else if (current is DropDownList)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((DropDownList)current).SelectedItem == null ? "" : ((DropDownList)current).SelectedItem.Text));
                }
                else if (current is RadioButtonList)
                {
                    control.Controls.Remove(current);
                    // Nothing selected leaves no text.
                    control.Controls.AddAt(i, new LiteralControl(((RadioButtonList)current).SelectedItem == null ? "" : ((RadioButtonList)current).SelectedItem.Text));
                }
                else if (current is Image)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((Image)current).AlternateText));//empty as default
                }
                else if (current is CheckBox)
                {
                    // RadioButton derives from CheckBox and lands here too, so it renders as
                    // "True" or "False".
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((CheckBox)current).Checked.ToString()));
                }
                else if (current is Label)
                {
                    // Only labels whose text is "View in Excel" or "View in Word", or whose ID is
                    // lbl_MenuTitle or lbl_ErrorMessage, are removed. Every other label stays in
                    // place with its text.
                    if (((Label)current).Text == "View in Excel" || ((Label)current).Text == "View in Word" || ((Label)current).ID == "lbl_MenuTitle" || ((Label)current).ID == "lbl_ErrorMessage")
                        control.Controls.Remove(current);

                }
                else if (current is Menu)
                {
                    control.Controls.Remove(current);
                }
                else if (current is Button)
                {
                    // LinkButton and ImageButton do not derive from Button and are handled above,
                    // so only push buttons are removed here.
                    control.Controls.Remove(current);
                }
                else if (current is telririx.CodeListDropDown)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((telririx.CodeListDropDown)current).SelectedItem.Text));
                }
                else if (current is telririx.CodeListRadioButtonList)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((telririx.CodeListRadioButtonList)current).SelectedItem.Text));
                }                
                else if (current is TextBox)
                {
                    control.Controls.Remove(current);
                    // A LiteralControl writes its text raw, so the TextBox content is encoded
                    // first.
                    control.Controls.AddAt(i, new LiteralControl(HttpUtility.HtmlEncode(((TextBox)current).Text)));
                }

            }
         
          // Recursion runs even when current is hidden or has just been removed.
          if (current.HasControls())
          {
            PrepareControlForExport(current);
          }

          // A control removed with nothing in its place leaves its next sibling at index i.
          if (control.Controls.Count < count)
          {
            i--;
          }
        }
    }
}
