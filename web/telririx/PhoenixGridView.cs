/*
 * A GridView subclass that adds footer totals or averages for PhoenixBoundField and
 * PhoenixButtonField columns, header tooltips from those fields, and an optional Excel export.
 * OnDataBound computes footers from each data row's cell text, or from the LinkButton text in
 * button cells. When ShowExcel is set, OnRowCreated inserts an extra header-type row with an Excel
 * image and link at the top of the table. Clicking either one copies the visible header, rows and,
 * if ExcelIncludeFooter is set, the footer into a DataTable. That table is then streamed as an
 * .xlsx file through EPPlus, and the response ends.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using OfficeOpenXml;
using System.Web.UI.WebControls.WebParts;
using System.Web;


namespace telririx
{
    [ToolboxData("<{0}:PhoenixGridView runat=server></{0}:PhoenixGridView>")]
    public class PhoenixGridView : GridView
    {
        [Bindable(true), DefaultValue("False"), Description("Whether the footer should be visible")]
        public bool HideFooter { get; set; }

        /// <summary>
        /// Only "Left" and "Right" are recognized, compared case-sensitively. Anything else,
        /// including null, centers the footer.
        /// </summary>
        [Bindable(true), DefaultValue("Center"), Description("The footer horizontal align")]
        public string FooterHorizontalAlign { get; set; }

        /// <summary>
        /// The parsed value is discarded. Only whether the text parses decides if a cell is summed.
        /// </summary>
        static bool isNumeric(string val, System.Globalization.NumberStyles NumberStyle)
        {
            
            Double result;
            return Double.TryParse(val, NumberStyle,
                System.Globalization.CultureInfo.CurrentCulture, out result);
        }

        protected override void OnDataBound(EventArgs e)
        {
            
            // ShowFooter is recomputed from HideFooter on every data bind, so a value set on
            // ShowFooter directly is overwritten here.
            ShowFooter = !HideFooter;

            // With no data rows, nothing is summed and FooterRow is left untouched. The total
            // branch is tested first, so a field with both CalculateFooter and
            // CalculateFooterAverage gets a total.
            if (Rows.Count > 0)
            {
                if (FooterHorizontalAlign == "Left") FooterRow.HorizontalAlign = HorizontalAlign.Left;
                else if (FooterHorizontalAlign == "Right") FooterRow.HorizontalAlign = HorizontalAlign.Right;
                else FooterRow.HorizontalAlign = HorizontalAlign.Center;

                foreach (DataControlField column in Columns)
                {
                    if ((column is PhoenixBoundField && (column as PhoenixBoundField).CalculateFooter) ||
                         (column is PhoenixButtonField && (column as PhoenixButtonField).CalculateFooter))
                    {
                        
                        int index = Columns.IndexOf(column);
                        // The running sum is kept as text in the footer cell and reparsed on every
                        // row. In en-US, cells "1,200" and "3.5" take the footer from "0" to
                        // "1200" to "1203.5".
                        FooterRow.Cells[index].Text = "0";
                        //LOOP THROUGH EACH ROW TO CALCULATE THE TOTAL
                        foreach (GridViewRow row in Rows)
                        {
                            string val = (row.Cells[index].Text == "") ? "0" : row.Cells[index].Text;

                            if (row.Cells[index].Controls.Count > 0 &&
                                row.Cells[index].Controls[0] is LinkButton)
                            {
                                val = ((LinkButton)row.Cells[index].Controls[0]).Text;
                                // Button cells showing "0" get their LinkButton disabled as a side
                                // effect of totalling.
                                if (val == "0")
                                {
                                    ((LinkButton)row.Cells[index].Controls[0]).Enabled = false;
                                }
                            }

                            // Cells that do not parse as a number (for example "&nbsp;" or text)
                            // are skipped rather than failing the sum. Parsing uses the current
                            // culture, so decimal and group separators follow the request culture.
                            if (isNumeric(val, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands))
                            {
                                FooterRow.Cells[index].Text = Convert.ToString(Convert.ToDecimal(FooterRow.Cells[index].Text)
                                                            + Convert.ToDecimal(val));
                            }
                        }

                        // HideIfZero blanks the footer only when the total's text is exactly "0".
                        // Decimal inputs such as "0.00" add up to "0.00", which stays visible.
                        if (FooterRow.Cells[index].Text == "0" && column is PhoenixBoundField)
                        {
                            if ((column as PhoenixBoundField).HideIfZero)
                                FooterRow.Cells[index].Text = "";
                        }

                        if (FooterRow.Cells[index].Text == "0" && column is PhoenixButtonField)
                        {
                            if ((column as PhoenixButtonField).HideIfZero)
                                FooterRow.Cells[index].Text = "";
                        }

                    }
                    else if ((column is PhoenixBoundField && (column as PhoenixBoundField).CalculateFooterAverage) ||
                         (column is PhoenixButtonField && (column as PhoenixButtonField).CalculateFooterAverage))
                    {
                        int indexOfColumn = Columns.IndexOf(column);
                        // The average divides the sum by Rows.Count, the data rows on this page,
                        // including rows whose cell did not parse. Cells "4", "" and "abc" give 4
                        // / 3 = 1.33, because "" counts as 0 and "abc" is skipped.
                        FooterRow.Cells[indexOfColumn].Text = "0";
                        //LOOP THROUGH EACH ROW TO CALCULATE THE TOTAL
                        foreach (GridViewRow row in Rows)
                        {
                            string val = (row.Cells[indexOfColumn].Text == "") ? "0" : row.Cells[indexOfColumn].Text;

                            // As in the total branch, button cells are read from their LinkButton.
                            if (row.Cells[indexOfColumn].Controls.Count > 0 &&
                                row.Cells[indexOfColumn].Controls[0] is LinkButton)
                            {
                                val = ((LinkButton)row.Cells[indexOfColumn].Controls[0]).Text;
                            }

                            if (isNumeric(val, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands))
                            {
                                FooterRow.Cells[indexOfColumn].Text = Convert.ToString(Convert.ToDecimal(FooterRow.Cells[indexOfColumn].Text)
                                                            + Convert.ToDecimal(val));
                            }
                        }

                        // All three branches divide, and the two "0" branches only add the
                        // HideIfZero check. Since zero divided by the row count is zero, a shown
                        // zero average reads "0".
                        if (FooterRow.Cells[indexOfColumn].Text == "0" && column is PhoenixBoundField)
                        {
                            if ((column as PhoenixBoundField).HideIfZero)
                                FooterRow.Cells[indexOfColumn].Text = "";
                            else
                                FooterRow.Cells[indexOfColumn].Text = Convert.ToString(Math.Round(Convert.ToDecimal(FooterRow.Cells[indexOfColumn].Text)/Convert.ToDecimal(Rows.Count), 2));
                        }
                        else if (FooterRow.Cells[indexOfColumn].Text == "0" && (column is PhoenixButtonField))
                        {
                            
                            if ((column as PhoenixButtonField).HideIfZero)
                                FooterRow.Cells[indexOfColumn].Text = "";
                            else
                                FooterRow.Cells[indexOfColumn].Text = Convert.ToString(Math.Round(Convert.ToDecimal(FooterRow.Cells[indexOfColumn].Text)/Convert.ToDecimal(Rows.Count), 2));

                        }
                        else
                        {
                            FooterRow.Cells[indexOfColumn].Text = Convert.ToString(Math.Round(Convert.ToDecimal(FooterRow.Cells[indexOfColumn].Text) / Convert.ToDecimal(Rows.Count), 2));
                        }

                    }
                }
            }
            // The base handler runs after the footer is filled, so DataBound subscribers see the
            // computed text.
            base.OnDataBound(e);
        }

        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            //Look for the BoundFields and add the data to the header
            if (e.Row.RowType == DataControlRowType.Header)
            {
                foreach (DataControlField column in Columns)
                {
                    // Columns.IndexOf maps a field to its header cell by position. A field with an
                    // empty HeaderToolTip leaves the cell's tooltip as it was.
                    if (column is PhoenixBoundField && (column as PhoenixBoundField).HeaderToolTip != "")
                    {
                        int index = Columns.IndexOf(column);
                        e.Row.Cells[index].ToolTip = (column as PhoenixBoundField).HeaderToolTip;
                    }

                    if (column is PhoenixButtonField && (column as PhoenixButtonField).HeaderToolTip != "")
                    {
                        int index = Columns.IndexOf(column);
                        e.Row.Cells[index].ToolTip = (column as PhoenixButtonField).HeaderToolTip;
                    }
                }
            }

            base.OnRowDataBound(e);
        }

        [Bindable(true), DefaultValue("False"), Description("Shows the excel button")]
        public bool ShowExcel { get; set; }

        [Bindable(true), DefaultValue("EXCEL"), Description("Name for the excel file")]
        public String ExcelName {
            get 
            {
                // Unlike the other properties here, this is kept in ViewState, so a name set in
                // code survives to the postback that handles the export click. When unset, it
                // falls back to "EXCEL".
                return (String)ViewState["ExcelName"] ?? "EXCEL";
            }
            set 
            {
                ViewState["ExcelName"] = value;
            } 
        }

        [Bindable(true), DefaultValue("False"), Description("Whether to include foorer in the excel file")]
        public bool ExcelIncludeFooter { get; set; }

        protected override void OnRowCreated(GridViewRowEventArgs e)
        {
            // The bar is created with the first data row, so a grid without data rows gets no
            // export bar. Rows are recreated on postback, so the bar and its click handlers are
            // rebuilt, and the click can be routed to OnButtonClick.
            if (e.Row.RowType == DataControlRowType.DataRow && e.Row.RowIndex == 0)
            {
                sub_AddExcelButtons();
            }
            base.OnRowCreated(e);
        }

        /// <summary>
        /// The grid's own header row. Mono's GridView returns the first header-type row of the
        /// table, which is the export bar added above it.
        /// </summary>
        public override GridViewRow HeaderRow
        {
            get
            {
                GridViewRow header = base.HeaderRow;
                // The base result is returned unchanged unless it is the export bar, which carries
                // the "excelRow" class. In that case the sibling rows are scanned for another
                // header-type row, and null is returned if there is none.
                if (header == null || header.CssClass != "excelRow") return header;
                foreach (Control row in header.Parent.Controls)
                {
                    if (row != header && row is GridViewRow && ((GridViewRow)row).RowType == DataControlRowType.Header) return (GridViewRow)row;
                }
                return null;
            }
        }

        private void sub_AddExcelButtons()
        {
            if (ShowExcel)
            {
                ImageButton ib = new ImageButton();
                // The relative path is not rooted, so the browser resolves it against the
                // requesting page's URL.
                ib.ImageUrl = "images/base/Excel.gif";
                // Handle the onclick event
                ib.Click += new ImageClickEventHandler(this.OnButtonClick);
                
                // create LinkButton button
                LinkButton link = new LinkButton();
                link.Text = "View in Excel";
                link.Click += new EventHandler(this.OnButtonClick);

                Label lbl = new Label() { Text = "  " };


                Panel pnl = new Panel() { ID = "pnl_Excel", Controls = { ib, lbl, link } };
                TableCell container = new TableCell() { Controls = { pnl } };
                container.ColumnSpan = this.Columns.Count;


                // Index -1 and the Header type mark this as a non-data row. The "excelRow" class
                // is what the HeaderRow override checks to skip it.
                GridViewRow row = new GridViewRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal) { CssClass = "excelRow", HorizontalAlign = HorizontalAlign.Left, Controls = { container } };

                // Controls[0] is the grid's child table. Inserting at 0 puts the bar above the
                // column headers.
                this.Controls[0].Controls.AddAt(0, row);
            }
        }

        /// <summary>
        /// Event to export gridview data into excel file 
        /// </summary>
        /// <param name="sender">sender event</param>
        /// <param name="e">instance of EventArgs</param>
        private void OnButtonClick(object sender, EventArgs e)
        {
            // The marker class here is "hideGridColumn", unlike the "hidden" test in
            // PhoenixUtils.exportToExcel. Columns with empty header text are dropped as well.
            foreach (System.Web.UI.WebControls.DataControlField column in Columns)
            {
                if (column.ItemStyle.CssClass.Contains("hideGridColumn") || column.HeaderText == "")
                {
                    column.Visible = false;
                }
            }

            ExportToExcel(this, ExcelName, ExcelIncludeFooter);
        }

        /// <summary>
        /// Export Data to Excel file
        /// </summary>
        /// <param name="gv">instance of GridView</param>
        /// <param name="fileName">Excel filename</param>
        private static void ExportToExcel(GridView gv, string fileName, bool excelIncludeFooter)
        {
            //Go through the columns. Check for visibility
            //Then remove the header, footer, and row cels
            for (int i = gv.Columns.Count - 1; i >= 0; i--)
            {
                // A hidden column hides its header, footer and every data cell at the same index,
                // so SetRowForExcel, which skips invisible cells, leaves the column out.
                if (!gv.Columns[i].Visible)
                {
                    gv.HeaderRow.Cells[i].Visible = false;
                    gv.FooterRow.Cells[i].Visible = false;
                    foreach (GridViewRow row in gv.Rows)
                    {
                        row.Cells[i].Visible = false;
                    }
                }
            }

            // The table starts without columns. The header row creates them, one for each visible
            // header cell, and later rows fill them by position.
            DataTable dt = new DataTable();

            //Add the headers.
            if (gv.HeaderRow != null)
            {
                // HeaderRow goes through the override, so the export bar is never taken as the
                // header.
                SetRowForExcel(gv.HeaderRow, dt);
            }

            //Add the contents of the grid
            foreach (GridViewRow row in gv.Rows)
            {
                SetRowForExcel(row, dt);
            }

            //Add the footer
            if (gv.FooterRow != null)
            {
                if (excelIncludeFooter)
                {
                    SetRowForExcel(gv.FooterRow, dt);
                }
            }

            ExportListUsingEPPlus(fileName, dt);


        }

        private static void ExportListUsingEPPlus(string fileName, DataTable table)
        {
            ExcelPackage pack = new ExcelPackage();
            ExcelWorksheet ws = pack.Workbook.Worksheets.Add("Sheet1");
            // Row 1 of the sheet gets the column headings, and the data starts in row 2.
            ws.Cells[1, 1].LoadFromDataTable(table, true);
            // Column widths are auto-fitted but clamped between 5 and 75.
            ws.Cells.AutoFitColumns(5, 75);
            // Only the first row gets the filter dropdowns and bold text. Every used cell wraps
            // its text.
            ExcelRange headerCells = ws.Cells[1, 1, 1, ws.Dimension.Columns];
            headerCells.AutoFilter = true;
            headerCells.Style.Font.Bold = true;
            ExcelRange allCells = ws.Cells[1, 1, ws.Dimension.Rows, ws.Dimension.Columns];
            allCells.Style.WrapText = true;

            // Disposing the package and stream happens on the way out of this block, which
            // Response.End leaves by raising ThreadAbortException.
            using (pack)
            using (MemoryStream ms = new MemoryStream())
            {
                HttpContext.Current.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                // The browser is told to save the content as an attachment named after ExcelName
                // with an .xlsx extension.
                HttpContext.Current.Response.AddHeader("content-disposition", "attachment;  filename=" + fileName + ".xlsx");
                pack.SaveAs(ms);
                ms.WriteTo(HttpContext.Current.Response.OutputStream);
                HttpContext.Current.Response.Flush();
                // This stops the request after the file is flushed, so none of the page markup
                // reaches the download.
                HttpContext.Current.Response.End();
            }
           

        }



        /// <summary>
        /// Converts one grid row into a table row: header rows add columns, captioned with the header
        /// text (which two columns may share), other rows fill cells in order of visible cells.
        /// </summary>
        private static void SetRowForExcel(GridViewRow row, DataTable dt)
        {
            DataRow dr = dt.NewRow();
            // This counts only visible cells, so a value lands in the column created for the same
            // visible position. With visible A, hidden B and visible C, C's text goes to column
            // index 1.
            int tableCell = 0;
            foreach (TableCell cell in row.Cells)
            {
                if (cell.Visible)
                {
                    tableCell++;
                    if (cell.Controls.Count > 0)
                    {
                        string cellText = "";
                        // When a cell has several controls, the last recognized one wins. A
                        // template with a Label between blank literals yields the Label's text.
                        foreach (Control control in cell.Controls)
                        {
                            if (control is LiteralControl)
                            {
                                // Literals made only of spaces and line breaks are ignored, so
                                // template whitespace does not erase text found in an earlier
                                // control.
                                if (((LiteralControl)control).Text.Trim(new char[] { '\r', '\n', ' ' }) != "")
                                {
                                    cellText = ((LiteralControl)control).Text;
                                }
                            }
                            else if (control is LinkButton)
                            {
                                cellText = ((LinkButton)control).Text;
                            }
                            else if (control is ImageButton)
                            {
                                cellText = ((ImageButton)control).AlternateText;
                            }
                            else if (control is HyperLink)
                            {
                                cellText = ((HyperLink)control).Text;
                            }
                            else if (control is DropDownList)
                            {
                                if (((DropDownList)control).SelectedItem != null)
                                    cellText = ((DropDownList)control).SelectedItem.Text;
                            }
                            else if (control is RadioButtonList)
                            {
                                if (((RadioButtonList)control).SelectedItem != null)
                                    cellText = ((RadioButtonList)control).SelectedItem.Text;
                            }
                            else if (control is System.Web.UI.WebControls.Image)
                            {
                                cellText = ((System.Web.UI.WebControls.Image)control).AlternateText;
                            }
                            else if (control is CheckBox)
                            {
                                cellText = ((CheckBox)control).Checked.ToString();
                            }
                            else if (control is Label)
                            {
                                cellText = ((Label)control).Text;
                            }
                            else if (control is telririx.CodeListDropDown)
                            {
                                cellText = ((telririx.CodeListDropDown)control).SelectedItem.Text;
                            }
                        }
                        if (row.RowType == DataControlRowType.Header)
                        {
                            // Columns.Add() with no name lets the DataTable generate a unique
                            // column name, so equal captions do not collide.
                            dt.Columns.Add().Caption = cellText;
                        }
                        else
                        {
                            dr[tableCell - 1] = cellText;
                        }
                    }
                    else
                    {
                        // Plain cells lose "&nbsp;" so empty cells come out blank.
                        String cellText = cell.Text.Replace("&nbsp;", "");
                        if (row.RowType == DataControlRowType.Header)
                        {
                            dt.Columns.Add().Caption = cellText;
                        }
                        else
                        {
                            dr[tableCell - 1] = cellText;
                        }
                    }
                }
            }
            // Header rows only define columns, and the empty DataRow made for them is discarded.
            if (row.RowType != DataControlRowType.Header)
            {
                dt.Rows.Add(dr);
            }
        }
    }
}
