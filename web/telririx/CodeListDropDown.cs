using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.ComponentModel;

namespace telririx
{
    [
    ToolboxData("<{0}:CodeListDropDown runat=server></{0}:CodeListDropDown>"),
    DefaultProperty("DataTable")
    ]
    public class CodeListDropDown : System.Web.UI.WebControls.DropDownList
    {
        private string samCategoryValue;
        private bool samShowAllSelectionEnabled;
        private string samHeaderText;
        private string samShowAllText;
        private string samExtraCondition;

        // CategoryValue
        [DefaultValue("")]
        [Description("test")]
        [Bindable(true)]
        [Category("Data")]
        public string CategoryValue { get { return samCategoryValue; } set { samCategoryValue = value; } }

        // Keeping ConnectionString name as it will break at all the screens if it is renamed.
        private string MyConnectionString = PhoenixUtils.MyConnectionString;

        // ConnectionString
        [DefaultValue("")]
        [Bindable(true)]
        [Category("Data")]
        public string ConnectionString { get { return MyConnectionString; } set { MyConnectionString = value; } }

        // ShowAllSelectionEnabled
        [DefaultValue("false")]
        [Bindable(true)]
        [Category("Data")]
        public bool ShowAllSelectionEnabled { get { return samShowAllSelectionEnabled; } set { samShowAllSelectionEnabled = value; } }

        // HeaderText
        [DefaultValue("")]
        [Bindable(true)]
        [Category("Data")]
        public string HeaderText { get { return samHeaderText; } set { samHeaderText = value; } }

        // ShowAllText
        [DefaultValue("")]
        [Bindable(true)]
        [Category("Data")]
        public string ShowAllText { get { return samShowAllText; } set { samShowAllText = value; } }

        // ExtraCondition
        [DefaultValue("")]
        [Bindable(true)]
        [Category("Data")]
        public string ExtraCondition { get { return samExtraCondition; } set { samExtraCondition = value; } }

        protected override void Render(HtmlTextWriter output)
        {
            base.Render(output);
        }

        /// <summary>
        /// Binds only when the control reports that it needs binding, so that it does not query the
        /// database again on every access.
        /// </summary>
        protected override void EnsureDataBound()
        {
            try
            {
                if (this.RequiresDataBinding == true) DataBind();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void DataBind()
        {
            string SQLString = "";
            List<SqlParameter> parameters = new List<SqlParameter>();
            try
            {
                // Check if the essential properties are set
                Check();

                // When HeaderText has text, it becomes a first row with value -1.
                if (samHeaderText != null && samHeaderText.Length > 0)
                {
                    SQLString = string.Format("SELECT @HeaderText As {0}, '-1' As {1} UNION ", this.DataTextField, this.DataValueField);
                    parameters.Add(new SqlParameter("@HeaderText", HeaderText));
                }

                // The show-all row has value 0 and is added to any header row built above it.
                if (samShowAllSelectionEnabled == true)
                {
                    if (samShowAllText == null || samShowAllText == "")
                    {
                        SQLString += string.Format("SELECT '-- Select All --' As {0}, '0' As {1} UNION ", this.DataTextField, this.DataValueField);
                    }
                }

                if (samShowAllSelectionEnabled == true && samShowAllText != null && samShowAllText != "")
                {
                    SQLString += string.Format("SELECT @ShowAllText As {0}, '0' As {1} UNION ", this.DataTextField, this.DataValueField);
                    parameters.Add(new SqlParameter("@ShowAllText", ShowAllText));
                }

                // DataTextField, DataValueField and ExtraCondition are put into the SQL text as
                // they are. Only the header text, the show-all text and the category are sent as
                // parameters.
                SQLString += string.Format("SELECT {0}, {1} FROM [smart].[sam_System_CodeList] Where LookUpCategory = @CategoryValue and Status = 1 {2} ",
                    this.DataTextField,
                    this.DataValueField,
                    samExtraCondition);
                // Only rows with Status = 1 in the given category are listed, after any header or
                // show-all row.
                parameters.Add(new SqlParameter("@CategoryValue", samCategoryValue));

                this.DataSource = GetDataSet(SQLString, MyConnectionString, parameters);
                base.DataBind();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs one query and returns a DataSet with a single table. Any exception is rethrown, and
        /// the stack trace restarts at this method.
        /// </summary>
        private DataSet GetDataSet(string SQL, string ConnectionString, List<SqlParameter> parameters)
        {
            try
            {
                DataSet ds = new DataSet();
                // We create a new SqlDataAdapter which will be our interface to the SQL Server Database. 
                SqlDataAdapter sda = new SqlDataAdapter(SQL, ConnectionString);
                sda.SelectCommand.Parameters.AddRange(parameters.ToArray());

                // We fill our dataset with information from the adapter. This information will be in the 
                // form of a Datatable which is found in the Tables Collections of our dataset.
                // In this case we only have one table, so we will access it via it's index.
                sda.Fill(ds);

                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Collects every missing required property into one message and throws it as an
        /// ApplicationException.
        /// </summary>
        private void Check()
        {
            string ErrorMessage = "";
            if (this.DataTextField.Trim() == "") ErrorMessage += "DataTextField " ;
            if (this.DataValueField.Trim() == "") ErrorMessage += "DataValueField ";
            if ((samCategoryValue ?? "").Trim() == "") ErrorMessage += "CategoryValue";

            if (ErrorMessage != "")
            {
                ErrorMessage = "WARNING: " + ErrorMessage + " is (are) missing.";
                throw new System.ApplicationException(ErrorMessage);
            }
        }
    }
}
