/*
 * A DropDownList filled from any table named by DataTable. DataBind runs Check, which requires
 * DataTextField, DataValueField and DataTable, and falls back to a default connection. It then
 * builds one query of up to three SELECTs joined by UNION: an optional header row with value '-1',
 * an optional show-all row with value '0', and the distinct text and value columns of the table
 * followed by ExtraCondition. User text goes in through SqlParameters collected in a list, while
 * column and table names are formatted into the SQL text.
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
    /// DataDropDownList Class
    /// </summary>
    [DefaultProperty("DataTable")]
    [ToolboxData("<{0}:DataDropDownList runat=server></{0}:DataDropDownList>")]

    public class DataDropDownList : DropDownList
    {

        private string samConnectionString;
        private string samDataTable;
        /// <summary>
        /// When true, a show-all row with value '0' is added; its label is ShowAllText, or '-- ALL
        /// --' if that is empty.
        /// </summary>
        private bool samShowAllSelectionEnabled;
        private string samShowAllText;
        private string samHeaderText;
        private string samExtraCondition;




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
        // Collects parameters only for the optional rows actually added, so only names present in
        // the SQL text are sent.
        List<SqlParameter> sqlParameters = new List<SqlParameter>();

        try
        {

            //check
            Check();

            // The shared audit connection, unless the page set its own.
            if ((samConnectionString == "") || (samConnectionString == null))
            {
                // The fallback is stored in the field, so ConnectionString reads back the default
                // after the first bind.
                samConnectionString = PhoenixUtils.MyConnectionString;
            }

            //Add optional 'HeaderText' - must have
            if ((samHeaderText != "") && (samHeaderText != null))
            {
                // Example: HeaderText "Pick one", ShowAllSelectionEnabled with no ShowAllText,
                // both fields "Region", DataTable "dbo.Areas" and ExtraCondition "order by 1" give
                // "SELECT @HeaderText As Region, '-1' As Region UNION SELECT '-- ALL --' As
                // Region, '0' As Region UNION SELECT distinct Region, Region FROM dbo.Areas order
                // by 1 ".
                strSQL = string.Format("SELECT @HeaderText As {0}, '-1' As {1} UNION ", this.DataTextField, this.DataValueField);
                sqlParameters.Add(new SqlParameter("@HeaderText", samHeaderText));
            }

            // This block and the next split on whether ShowAllText is empty, so when the option is
            // on, exactly one show-all row is added.
            if ((samShowAllSelectionEnabled == true))
            {
                if (samShowAllText == null || (samShowAllText == ""))
                {
                    strSQL = strSQL + string.Format("SELECT '-- ALL --' As {0}, '0' As {1} UNION ", this.DataTextField, this.DataValueField);
                }
            }

            if ((samShowAllSelectionEnabled == true) && (samShowAllText != null) && (samShowAllText != ""))
            {
                strSQL = strSQL + string.Format("SELECT @ShowAllText As {0}, '0' As {1} UNION ", this.DataTextField, this.DataValueField);
                sqlParameters.Add(new SqlParameter("@ShowAllText", ShowAllText));
            }

            //------- build the basic SQL -------
            // does textfield = valuefield? then the one column is selected as both, so that it
            // lines up with the two columns of the header and show-all rows.
            if (this.DataTextField == this.DataValueField)
            {
                strSQL = strSQL + string.Format("SELECT distinct {0}, {0} FROM {1}", base.DataTextField, samDataTable);
            }
            else
            {
                strSQL = strSQL + string.Format("SELECT distinct {0}, {1} FROM {2}", base.DataTextField, base.DataValueField, samDataTable);
            }

            // Appended after the last SELECT: a WHERE clause filters only the table's rows, while
            // an ORDER BY sorts the whole UNION result, header and show-all rows included.
            if ((samExtraCondition != "") && (samExtraCondition != null))
            {
                strSQL = strSQL + string.Format(" {0} ", samExtraCondition);
            }

            // With no header or show-all text the parameter list is empty, and AddRange adds
            // nothing.
            base.DataSource = GetDataSet(strSQL, samConnectionString, sqlParameters.ToArray());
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
            // The adapter opens and closes the connection itself during Fill, and the DataSet's
            // first table becomes the list's items.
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

        // The separator is added before every name but the first, so a missing DataValueField
        // alone gives "These properties are required: , DataValueField".
        string errMsg = "";

        if (this.DataTextField.Trim() == "")
        {
            errMsg = errMsg + "DataTextField";
        }

        if (this.DataValueField.Trim() == "")
        {
            errMsg = errMsg + ", DataValueField";
        }

        // ConnectionString is not required here because DataBind supplies a default after this
        // check.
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
