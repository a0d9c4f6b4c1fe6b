/*
 * Helpers for an ASP.NET GridView. CountTotal sums numeric, "$"-prefixed and "%"-suffixed cell
 * text for each column and writes the sum into the footer row. ExportToExcel flattens the grid's
 * rows to plain text and sends them to the browser as an HTML table downloaded under an .xls name.
 * Because ExportToExcel clears and ends the current response, it must be the last step of a
 * request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public class UtilsForGridview 
{
 
    private string _ErrrorMessage;
	public virtual string ErrrorMessage 
    {
        get
        {
            return this._ErrrorMessage;
        }
        set
        {
            this._ErrrorMessage = value;
        }
    }
 
    public static void CountTotal(GridView view)
    {
        CountTotal(view, 0, view.Columns.Count - 1);
    }

    /// <summary>
    /// Sums columns startColumn through endColumn inclusive. Both bounds must be valid cell
    /// indexes, and the grid needs a footer row because each sum is written into FooterRow.
    /// Example: cells "$10" and "$5.50" total 15.5, which is written as "$15.5".
    /// </summary>
    public static void CountTotal(GridView gv, int startColumn, int endColumn)
    {
        if (gv.Rows.Count > 0)
        {
            if (gv.Columns.Count > 0)
            {
                for (int columnIndex = startColumn; columnIndex <= endColumn; columnIndex++)
                {
                    // The flags are reset for each column. Each row then overwrites them, so after
                    // the row loop they describe the column's last row.
                    Double total = 0;
                    bool isCurrency = false;
                    bool isPercentage = false;
                    bool isNumericValue = false;
                    foreach (GridViewRow row in gv.Rows)
                    {
                        // When a cell's first control is a LinkButton, its text is held by that
                        // button rather than by the cell's own Text.
                        bool isLinkButton = row.Cells[columnIndex].Controls.Count>0 && row.Cells[columnIndex].Controls[0]  is LinkButton ;
                        string value = isLinkButton ? ((LinkButton)row.Cells[columnIndex].Controls[0]).Text : row.Cells[columnIndex].Text;
                        isCurrency = value.StartsWith("$");
                        isPercentage = value.EndsWith("%");
                        // Uses the current culture and allows a sign, a decimal point, an exponent
                        // and thousands separators. In en-US, "1,200" counts as numeric.
                        isNumericValue = isNumeric(value, NumberStyles.Float | NumberStyles.AllowThousands);
                        if (isCurrency || isPercentage || isNumericValue)
                        {
                            // Only a link whose text is exactly "0" is disabled. "$0" and "0%"
                            // don't match, because the symbol is still attached at this point.
                            if (isLinkButton)
                                if (value.Equals("0"))
                                     ((LinkButton)row.Cells[columnIndex].Controls[0]).Enabled = false;
                            if (isCurrency)
                            {
                                value = value.Substring(1, value.Length - 1);
                            }
                            else if (isPercentage)
                            {
                                value = value.Substring(0, value.Length - 1);
                            }

                            total += System.Convert.ToDouble(value.Trim());
                        }
                    }

                    // The footer takes its symbol from the last row. A column whose last cell is
                    // "$3" gets a "$" footer even if earlier cells had none.
                    string footerValue = Convert.ToString(total);
                    if (isCurrency)
                    {
                        footerValue = "$" + footerValue;
                    }
                    else if (isPercentage)
                    {
                        footerValue += "%";
                    }

                    // The footer is written only when the last row's value was counted. Otherwise
                    // the footer cell keeps whatever text it had.
                    if (isCurrency || isPercentage || isNumericValue)
                    {

                        gv.FooterRow.Cells[columnIndex].Text = footerValue;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports whether val parses as a double under the given styles and the current culture. The
    /// parsed number is discarded, and null or empty text gives false.
    /// </summary>
    public static bool isNumeric(string val, NumberStyles NumberStyle)
    {
        Double result;
        return Double.TryParse(val, NumberStyle,
            CultureInfo.CurrentCulture, out result);
    }


    /// <summary>
    /// When any column is hidden, HeaderRow and FooterRow must exist. The request ends inside this
    /// call, so code after it does not run.
    /// </summary>
    public static void ExportToExcel(GridView gv, string FileName)
    {

        //Hide invisible columns
        for (int i = gv.Columns.Count - 1; i >= 0; i--)
        {
            // Each header, footer and data cell of a hidden column is hidden on its own, because
            // the rows are rendered through the separate Table below rather than by the grid.
            if (!gv.Columns[i].Visible)
            {
                gv.HeaderRow.Cells[i].Visible = false;
                gv.FooterRow.Cells[i].Visible = false;
                foreach (GridViewRow gvr in gv.Rows)
                {
                    gvr.Cells[i].Visible = false;
                }
            }
        }

        //Prepare response
        HttpContext.Current.Response.Clear();
        // The body is HTML. The .xls name and the ms-excel content type make the browser treat it
        // as a spreadsheet download.
        HttpContext.Current.Response.AddHeader("content-disposition", string.Format("attachment; filename={0}.xls", FileName));
        HttpContext.Current.Response.ContentType = "application/vnd.ms-excel";
        StringWriter sw = new StringWriter();
        HtmlTextWriter htw = new HtmlTextWriter(sw);
        
        //Generate table
        Table table = new Table();
        table.GridLines = gv.GridLines;
        //add header
        if (gv.HeaderRow != null)
        {
            PrepareControlForExport(gv.HeaderRow);
            table.Rows.Add(gv.HeaderRow);
        }

        //add datarows
        foreach (GridViewRow gvr in gv.Rows)
        {
            PrepareControlForExport(gvr);
            table.Rows.Add(gvr);
        }

        //add footer
        if (gv.FooterRow != null)
        {
            PrepareControlForExport(gv.FooterRow);
            table.Rows.Add(gv.FooterRow);
        }


        table.RenderControl(htw);
        HttpContext.Current.Response.Write(sw.ToString());
        // Response.End stops the page here, so nothing else is appended to the download.
        HttpContext.Current.Response.End();
    }
   
    /// <summary>
    /// Replaces only visible controls, but recurses into every child that has controls of its own,
    /// whether visible or not.
    /// </summary>
    private static void PrepareControlForExport(Control control)
    {
        // Removing a control and inserting a literal at the same index keeps i in step. When a
        // control is only removed, i steps back so that the next sibling is not skipped.
        for (int i = 0; i < control.Controls.Count; i++)
        {
            Control current = control.Controls[i];
            int count = control.Controls.Count;
            if (current.Visible)
            {
                // A CustomValidator matches none of the branches below, so it is dropped without a
                // replacement and the count check at the end steps i back.
                if (current is CustomValidator)
                {
                    control.Controls.Remove(current);
                }

                if (current is LinkButton)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((LinkButton)current).Text));
                }
                else if (current is ImageButton)
                {
                    // ImageButton derives from Image and is tested first. Either way, the
                    // alternate text is what remains.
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
                    // A list without items has no selected item and leaves no text.
                    control.Controls.AddAt(i, new LiteralControl(((DropDownList)current).SelectedItem == null ? "" : ((DropDownList)current).SelectedItem.Text));
                }
                else if (current is Image)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((Image)current).AlternateText));
                }
                else if (current is CheckBox)
                {
                    // RadioButton derives from CheckBox, so radio buttons also land here and
                    // render as "True" or "False".
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((CheckBox)current).Checked.ToString()));
                }
                else if (current is TextBox)
                {
                    control.Controls.Remove(current);
                    // The text is HTML-encoded because a LiteralControl writes its text unencoded.
                    // The other branches pass their text through as is.
                    control.Controls.AddAt(i, new LiteralControl(HttpUtility.HtmlEncode(((TextBox)current).Text)));
                }
                else if (current is telririx.CodeListDropDown)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((telririx.CodeListDropDown)current).SelectedItem.Text));
                }

            }

            if (current.HasControls())
            {
                PrepareControlForExport(current);
            }

            if (control.Controls.Count < count)
            {
                i--;
            }
        }
    }
}
