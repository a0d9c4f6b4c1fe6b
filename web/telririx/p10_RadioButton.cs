/*
 * A RadioButtonList that fills itself from a lookup table. On DataBind it selects the
 * DataTextField and DataValueField columns from the table named in DataTable. Only rows whose
 * LookUpCategory equals CategoryValue and whose CurrentStatus is 1 are kept, and ExtraCondition is
 * appended as raw SQL text. The query runs through a SqlDataAdapter on ConnectionString, and the
 * filled DataSet becomes the data source before the base binding runs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace telririx
{
    [ToolboxData("<{0}:p10_RadioButton runat=server></{0}:p10_RadioButton>"), DefaultProperty("DataTable")]
    public class p10_RadioButton : RadioButtonList
    {
        private string samCategoryValue;
        private string samExtraCondition;
        private string samDataTable;

        [Category("Data"), Bindable(true), DefaultValue(""), Description("test")]
        public string CategoryValue
        {
            get { return samCategoryValue; }
            set { samCategoryValue = value; }
        }


        [Category("Data"), Bindable(true), DefaultValue("")]
        public string ConnectionString
        {
            get { return MyConnectionString; }
            set { MyConnectionString = value; }
        }

        [Category("Data"), Bindable(true), DefaultValue("")]
        public string ExtraCondition
        {
            get { return samExtraCondition; }
            set { samExtraCondition = value; }
        }

        public string DataTable
        {
            get { return samDataTable; }
            set { samDataTable = value; } 
        }


        /// <summary>
        /// This starts from the shared PhoenixUtils value when the control is constructed. The
        /// ConnectionString property can replace it for each instance.
        /// </summary>
        private string MyConnectionString = PhoenixUtils.MyConnectionString;

        protected override void EnsureDataBound()
        {
            // Automatic binding by the framework goes through the overridden DataBind below, and
            // only while RequiresDataBinding is set.
            try { if (this.RequiresDataBinding == true) { this.DataBind(); } }
            catch (Exception ex) { throw ex; }
        }
        public override void DataBind()
        {
            String SQL = "";
            try
            {
                // ExtraCondition follows the fixed filter directly, so it has to begin with a
                // connector, e.g. "and SortOrder > 0". An empty value adds nothing.
                SQL = String.Format("SELECT {0}, {1} FROM {2} Where LookUpCategory = @LookUpCategory and CurrentStatus = 1 {3}", DataTextField, DataValueField, samDataTable, samExtraCondition);
                this.DataSource = GetDataSet(SQL, MyConnectionString, samCategoryValue);
                base.DataBind();
            }
            catch (Exception o)
            {
                throw (o);
            }

        }

        private DataSet GetDataSet(string SQL, string ConnectionString, string categoryValue)
        {
            try
            {
                DataSet ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(SQL, ConnectionString);
                // A null CategoryValue is sent as an empty string, not DBNull, so it matches rows
                // whose category is empty rather than all rows.
                da.SelectCommand.Parameters.AddWithValue("@LookUpCategory", categoryValue ?? "");
                // Fill opens the closed connection itself and closes it again when done.
                da.Fill(ds);
                return ds;
            }
            catch (Exception e)
            {
                throw (e);
            }

        }
    }

}
