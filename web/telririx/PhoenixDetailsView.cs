/*
 * A DetailsView that, when ShowExcel is set in read-only mode, inserts a row above its fields
 * holding an Excel image and a "View in Excel" link. Either click hides rows marked with certain
 * CSS classes and copies each remaining two-cell row into a Header/Value DataTable. It then
 * streams the table as an .xlsx workbook built with EPPlus and ends the response, using ExcelName
 * as the file name.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace telririx
{
    [ToolboxData("<{0}:PhoenixDetailsView runat=server></{0}:PhoenixDetailsView>")]
    public class PhoenixDetailsView : DetailsView
    {
        [DefaultValue("False")]
        [Description("Shows the excel button")]
        [Bindable(true)]
        public bool ShowExcel { get; set; }

        [Bindable(true)]
        [Description("Name for the excel file")]
        [DefaultValue("EXCEL")]
        public string ExcelName
        {
            // The name is kept in ViewState so it survives postbacks. An unset or null name gives
            // "EXCEL", and ".xlsx" is appended on export.
            get => (string)ViewState["ExcelName"] ?? "EXCEL";
            set => ViewState["ExcelName"] = value;
        }

        protected override void OnItemCreated(EventArgs e)
        {
            // The button row needs at least one field row, because its cell spans the cell count
            // of Rows[0].
            if (Rows.Count > 0)
            {
                AddExcelButtons();
            }

            base.OnItemCreated(e);
        }

        private void AddExcelButtons()
        {
            // Insert and edit modes get no buttons.
            if (ShowExcel && CurrentMode == DetailsViewMode.ReadOnly)
            {
                var imgButton = new ImageButton()
                {
                    ImageUrl = "images/base/Excel.gif"
                };

                // The image and the link share one handler, so both start the same export.
                imgButton.Click += OnButtonClick;

                var linkButton = new LinkButton
                {
                    Text = "View in Excel"
                };

                linkButton.Click += OnButtonClick;

                var label = new Label
                {
                    Text = "  "
                };

                var pnl = new Panel
                {
                    ID = "pnl_Excel",
                    Controls = { imgButton, label, linkButton }
                };

                var cell = new TableCell()
                {
                    ColumnSpan = Rows[0].Cells.Count,
                    Controls = { pnl }
                };

                var row = new DetailsViewRow
                (
                    -1,
                    DataControlRowType.Header,
                    DataControlRowState.Normal
                )
                {
                    CssClass = "excelRow",
                    HorizontalAlign = HorizontalAlign.Left,
                    Controls = { cell }
                };

                // The row is inserted at index 0 of the first child control, so it renders before
                // every field.
                Controls[0].Controls.AddAt(0, row);
            }
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            foreach (DetailsViewRow row in Rows)
            {
                // Matching is case-sensitive and by substring, so a class such as "hiddenX" also
                // hides its row. Hidden rows are skipped by the export.
                if (row.CssClass.Contains("hidden") || row.CssClass.Contains("HideRow") || row.CssClass.Contains("hideGridColumn"))
                {
                    row.Visible = false;
                }
            }

            ExportToExcel(this, ExcelName);
        }

        private static void ExportToExcel(DetailsView dv, string fileName)
        {
            DataTable dtapp = new DataTable
            {
                Columns = { "Header", "Value" }
            };

            foreach (DetailsViewRow dr in dv.Rows)
            {
                // Only visible rows with both a header cell and a value cell become sheet rows. A
                // single-cell row is skipped.
                if (dr.Cells.Count > 1 && dr.Visible)
                {
                    var newRow = dtapp.NewRow();
                    // "&nbsp;" entities are stripped, so a cell holding only that entity reads as
                    // empty.
                    newRow[0] = dr.Cells[0].Text.Replace("&nbsp;", "");

                    var value = dr.Cells[1].Text.Replace("&nbsp;", "");

                    // Templated fields keep their text in child controls. Each control found
                    // overwrites the value, except radio buttons, which append to it.
                    if (value == "")
                    {
                        foreach (Control val in dr.Cells[1].Controls)
                        {
                            if (val is Label)
                            {
                                value = (val as Label).Text.Replace("&nbsp;", "");
                            }
                            else if (val is RadioButtonList)
                            {
                                // Nothing selected leaves the value empty.
                                value = (val as RadioButtonList).SelectedItem == null ? "" : (val as RadioButtonList).SelectedItem.Text;
                            }
                            else if (val is RadioButton)
                            {
                                if (val.Visible)
                                {
                                    // Each visible radio button adds one line, with "* " marking
                                    // the checked one. A checked "Yes" followed by "No" gives "*
                                    // Yes\r\nNo".
                                    if (value != "") value += "\r\n";
                                    if ((val as RadioButton).Checked)
                                    {
                                        value += "* ";
                                    }

                                    value += (val as RadioButton).Text;
                                }
                            }
                            else if (val is CheckBox)
                            {
                                // RadioButton derives from CheckBox and is tested above, so only
                                // real check boxes reach here, giving "True" or "False".
                                value = (val as CheckBox).Checked.ToString();
                            }
                            else if (val is TextBox)
                            {
                                value = (val as TextBox).Text.Replace("&nbsp;", "");
                            }
                        }
                    }

                    newRow[1] = value;
                    dtapp.Rows.Add(newRow);
                }
            }

            ExportListUsingEPPlus(fileName, dtapp);
        }

        private static void ExportListUsingEPPlus(string fileName, DataTable table)
        {
            ExcelPackage excel = new ExcelPackage();
            var workSheet = excel.Workbook.Worksheets.Add("Sheet1");
            // Loads the table at A1 with column names first, so row 1 holds "Header" and "Value".
            workSheet.Cells[1, 1].LoadFromDataTable(table, true);

            // Fits each column's width to its content, within 5 to 75.
            workSheet.Cells.AutoFitColumns(5, 75);

            var headerRowRange = workSheet.Cells[1, 1, 1, workSheet.Dimension.Columns];
            headerRowRange.AutoFilter = true;
            headerRowRange.Style.Font.Bold = true;

            var allRange = workSheet.Cells[1, 1, workSheet.Dimension.Rows, workSheet.Dimension.Columns];
            // Wrapping lets multi-line radio button values show on separate lines within a cell.
            allRange.Style.WrapText = true;

            // The package and the stream are disposed even though Response.End stops the request
            // inside this block.
            using (excel)
            using (var memoryStream = new MemoryStream())
            {
                HttpContext.Current.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                HttpContext.Current.Response.AddHeader("content-disposition", "attachment;  filename=" + fileName + ".xlsx");
                excel.SaveAs(memoryStream);
                memoryStream.WriteTo(HttpContext.Current.Response.OutputStream);
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }
        }
    }
}
