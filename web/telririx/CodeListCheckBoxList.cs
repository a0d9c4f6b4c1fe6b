using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Collections.Generic;


namespace telririx
{
    /// <summary>
    /// CodeListCheckBoxList.cs Class
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:CodeListCheckBoxList.cs runat=server></{0}:CodeListCheckBoxList.cs>")]

    public class CodeListCheckBoxList : CheckBoxList
    {

        //set the default connection-string
        private string samConnectionString = PhoenixUtils.MyConnectionString;
        private string samCategoryValue;
        private string samExtraCondition;

        /// <summary>
        /// Get/Set Custom Property - to compare with category-var
        /// </summary>
        [Category("Data"), DefaultValue(""), Bindable(true)]
        public string CategoryValue
        {

            get { return samCategoryValue; }
            set { samCategoryValue = value; }

        }

        /// <summary>
        /// Get/Set Custom Property - can be send from the *.aspx
        /// </summary>
        [Category("Data"), DefaultValue(""), Bindable(true)]
        public string ConnectionString
        {
            get
            {
                return samConnectionString;
            }

            set
            {
                samConnectionString = value;
            }
        }

        /// <summary>
        /// Get/Set Custom Property - also from *.aspx
        /// </summary>
        [Category("Data"), DefaultValue(""), Bindable(true)]
        public string ExtraCondition
        {
            get
            {
                return samExtraCondition;
            }

            set
            {
                samExtraCondition = value;
            }
        }




        #region RENDERING

        protected override void Render(HtmlTextWriter output)
        {
            base.ForeColor = System.Drawing.Color.Black;
            base.Render(output);

        }

        #endregion




        #region COMPOSITE CONTROLS

        protected override void EnsureDataBound()
        {
            try
            {

                if (base.RequiresDataBinding == true)
                {
                    DataBind();
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion


        #region DATABIND

        public override void DataBind()
        {

            //set the defaults
            string strSQL = "";

            try
            {

                Check();

                //build the sql-string based on the properties from the *.aspx, can also be build in *.aspx code-behind or query-string or session-var
                strSQL = strSQL + string.Format("SELECT {0}, {1} FROM smart.sam_System_CodeList  Where LookUpCategory =@CategoryValue and Status = 1 {2} ", this.DataTextField, this.DataValueField, samExtraCondition);

                base.DataSource = GetDataSet(strSQL, samConnectionString, new SqlParameter("@CategoryValue", samCategoryValue));

                //bind the dd
                base.DataBind();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion


        #region UTILITIES

        /// <summary>
        /// Get the dataset, this function is used by the DataBind()
        /// </summary>
        /// <param name="SQL">SQL-String</param>
        /// <param name="ConnectionString">connection-string of the database</param>
        /// <param name="Parameters">parameters of the SQL-String</param>
        /// <returns>DataSet</returns>
        private DataSet GetDataSet(string SQL, string ConnectionString, params SqlParameter[] Parameters)
        {
            try
            {
                DataSet objDataset = new DataSet();
                SqlDataAdapter objDataAdapter = new SqlDataAdapter(SQL, ConnectionString);
                objDataAdapter.SelectCommand.Parameters.AddRange(Parameters);
                objDataAdapter.Fill(objDataset);

                return objDataset;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Method : Check(), this will check if all require properties are populated else raise error on unhandle exception
        /// </summary>
        private void Check()
        {

            string errMsg = "";

            if (this.DataTextField.Trim() == "")
            {
                errMsg = errMsg + "DataTextField";
            }

            if (this.DataValueField.Trim() == "")
            {
                errMsg = errMsg + ", DataValueField";
            }

            if ((samCategoryValue ?? "").Trim() == "")
            {
                errMsg = errMsg + ", CategoryValue";
            }

            if (errMsg != "")
            {
                errMsg = "These properties are required: " + errMsg;
                throw new ApplicationException(errMsg);
            }
        }

        #endregion

    }
}
