/*
 * A DropDownList of the users listed for one sample. DataBind runs Check, which requires
 * DataTextField, DataValueField and DataTable, and falls back to a default connection string. It
 * then reads UserNo and FullName from a fixed query filtered by the SampleNo parameter and binds
 * the result. EnsureDataBound routes automatic binding through that override, and GetDataSet runs
 * the query into a new DataSet.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Collections.Generic;

namespace telririx
{

    /// <summary>
    /// SampleAuditor Class
    /// </summary>
    [DefaultProperty("DataTable")]
    [ToolboxData("<{0}:SampleAuditor runat=server></{0}:SampleAuditor>")]
    public class SampleAuditor : DropDownList
    {

        #region DECLERATIONS

        /// <summary>
        /// Empty until set, or until the first DataBind stores the default connection string here.
        /// </summary>
        private string samConnectionString;
        private string samDataTable;
        private bool samShowAllSelectionEnabled;
        private string samShowAllText;
        private string samHeaderText;
        private string samExtraCondition;
        private string samSampleNo;

        #endregion

        #region PROPERTY LIST

        /// <summary>
        /// Get/Set Custom Property
        /// </summary>
        [Category("Data"), DefaultValue(""), Bindable(true)]
        public string DataTable
        {
            get
            {
                return samDataTable;
            }

            set
            {
                samDataTable = value;
            }
        }

        /// <summary>
        /// Get/Set Custom Property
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
        /// Get/Set Custom Property
        /// </summary>
        [Category("Data"), DefaultValue("false"), Bindable(true)]
        public bool ShowAllSelectionEnabled
        {
            get
            {
                return samShowAllSelectionEnabled;
            }

            set
            {
                samShowAllSelectionEnabled = value;
            }
        }

        /// <summary>
        /// Get/Set Custom Property
        /// </summary>
        [Category("Data"), DefaultValue(""), Bindable(true)]
        public string ShowAllText
        {
            get
            {
                return samShowAllText;
            }

            set
            {
                samShowAllText = value;
            }
        }

        /// <summary>
        /// Get/Set Custom Property "HeaderText"
        /// </summary>
        [Category("Data"), DefaultValue(""), Bindable(true)]
        public string HeaderText
        {
            get
            {
                return samHeaderText;
            }

            set
            {
                samHeaderText = value;
            }
        }

        /// <summary>
        /// Get/Set Custom Property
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
        [Category("Data"), DefaultValue(""), Bindable(true)]
        public string SampleNo
        {
            get
            {
                return samSampleNo;
            }

            set
            {
                samSampleNo = value;
            }
        }

        #endregion




        #region RENDERING

        protected override void Render(HtmlTextWriter output)
        {
            base.Render(output);
        }

        #endregion




        #region COMPOSITE CONTROLS

        protected override void EnsureDataBound()
        {
            try
            {

                // Binds only while the base flags that data is needed, so the query does not rerun
                // once the list is bound.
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

            //set the default
            string strSQL = "";

            try
            {

                //check
                Check();

                // The shared audit connection, unless the page set its own.
                if ((samConnectionString == "") || (samConnectionString == null))
                {
                    // Storing the fallback in the field makes the ConnectionString property return
                    // it afterwards.
                    samConnectionString = PhoenixUtils.MyConnectionString;
                }

                // Only UserNo and FullName come back, so DataTextField and DataValueField must
                // name these two columns or binding throws when it looks them up.
                strSQL = "Select UserNo, FullName from [smart].[sem_qry_SammpleAuditor] where SampleNo=@SampleNo ";
                // A null SampleNo is sent as an empty string; a SqlParameter whose Value is null
                // is not sent at all, and SQL Server would report @SampleNo as missing.
                base.DataSource = GetDataSet(strSQL, samConnectionString, new SqlParameter("@SampleNo", SampleNo ?? ""));
                base.DataBind();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        #endregion




        #region UTILITIES

        private DataSet GetDataSet(string SQL, string ConnectionString, params SqlParameter[] Parameters)
        {
            try
            {
                DataSet objDataset = new DataSet();
                // The adapter opens and closes the connection itself during Fill.
                SqlDataAdapter objDataAdapter = new SqlDataAdapter(SQL, ConnectionString);
                objDataAdapter.SelectCommand.Parameters.AddRange(Parameters);
                // Fill puts the rows in the DataSet's first table, which the list binds to unless
                // DataMember names another.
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

            // Each name but the first gets a leading ", ", so a missing DataTable alone yields
            // "These properties are required: , DataTable".
            string errMsg = "";

            // The base DataTextField returns "" when unset, so Trim needs no null check.
            if (this.DataTextField.Trim() == "")
            {
                errMsg = errMsg + "DataTextField";
            }

            if (this.DataValueField.Trim() == "")
            {
                errMsg = errMsg + ", DataValueField";
            }

            // DataTable must be non-blank for DataBind to get past this check.
            if ((samDataTable ?? "").Trim() == "")
            {
                errMsg = errMsg + ", DataTable";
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
