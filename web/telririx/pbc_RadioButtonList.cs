using System;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;

namespace telririx
{
    [
        ToolboxData("<{0}:pbc_RadioButtonList runat=server></{0}:pbc_RadioButtonList>"),
        DefaultProperty("Text")
     ]
    public class pbc_RadioButtonList : System.Web.UI.WebControls.RadioButtonList
    {
        private string pbc_ConnectionString;
        private string pbc_CategoryValue;
        private string pbc_ExtraCondition;

        // Value of Property: CategoryValue
        [DefaultValue("")]
        [Bindable(true)]
        [Category("Data")]
        public string CategoryValue { get { return pbc_CategoryValue; } set { pbc_CategoryValue = value; } }

        // Value of Property: ConnectionString
        [Bindable(true)]
        [DefaultValue("")]
        [Category("Data")]
        public string ConnectionString { get { return pbc_ConnectionString; } set { pbc_ConnectionString = value; } }
        
        // Value of Property: ExtraCondition
        [DefaultValue("")]
        [Bindable(true)]
        [Category("Data")]
        public string ExtraCondition { get { return pbc_ExtraCondition; } set { pbc_ExtraCondition = value; } }

        protected override void Render(HtmlTextWriter output)
        {
            // Every list of this type renders in blue, whatever is set in markup.
            this.ForeColor = System.Drawing.Color.Blue;
            base.Render(output);
        }

        protected override void EnsureDataBound()
        {
            try
            {
                // Binds only when the control reports that it needs binding.
                if (this.RequiresDataBinding == true) DataBind();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public override void DataBind()
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(pbc_ConnectionString))
                {
                    conn.Open();
                    // This query is fixed, so CategoryValue, ExtraCondition and the helper methods
                    // below have no effect on what is bound.
                    string strSQL = "Select EmployeeNo, FullName from Employee where officeNo =1";
                    SqlCommand cmd = new SqlCommand(strSQL, conn);
                    cmd.CommandType = CommandType.Text;

                    // The reader is closed before the DataTable is bound, and the connection is
                    // closed when the using block ends.
                    SqlDataReader rdr = cmd.ExecuteReader();
                    DataTable dt1 = new DataTable();
                    dt1.Load(rdr);
                    rdr.Close();
                    this.DataSource = dt1;
                    base.DataBind();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private DataSet sub_GetDataSet(string SQL, string ConnectionString)
        {
            try
            {
                DataSet ds = new DataSet();
                // We create a new SqlDataAdapter which will be our interface to the SQL Server Database. 
                SqlDataAdapter sda = new SqlDataAdapter(SQL, ConnectionString);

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
        /// Builds a comma-separated list of the missing properties. When DataTextField is present
        /// but others are missing, the list starts with a comma.
        /// </summary>
        private void sub_Check()
        {
            string ErrorMessage = "";
            if (this.DataTextField.Trim() == "") ErrorMessage += "DataTextField";
            if (this.DataValueField.Trim() == "") ErrorMessage += ", DataValueField";
            if (pbc_CategoryValue.Trim() == "") ErrorMessage += ", CategoryValue";
            if (ErrorMessage != "")
            {
                ErrorMessage = "These properties are required: " + ErrorMessage;
                throw new System.ApplicationException(ErrorMessage);
            }
        } 
    }
}
