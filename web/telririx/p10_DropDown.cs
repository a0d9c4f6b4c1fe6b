/*
 * A DropDownList filled from the table named by DataTable, limited to one lookup category.
 * DataBind formats the text and value columns, the table and ExtraCondition into a single SELECT.
 * It adds a default sort for two specific tables when the text has no "order by" yet, then binds
 * the DataSet that GetDataSet returns. No properties are validated first, so an empty column or
 * table name surfaces as the SqlException from Fill.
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
        /// p10_DropDown Class
        /// </summary>
        [DefaultProperty("DataTable")]
        [ToolboxData("<{0}:p10_DropDown runat=server></{0}:p10_DropDown>")]
        
        public class p10_DropDown : DropDownList
        {
            //set the default connection-string
            private string MyConnectionString = PhoenixUtils.MyConnectionString;
            private string samCategoryValue;
            /// <summary>
            /// Appended verbatim after the category test, so it must begin with a connector such as
            /// "and Status = 1" or "order by Code".
            /// </summary>
            private string samExtraCondition;
            private string samDataTable;

            /// <summary>
            /// Get/Set Custom Property
            /// </summary>
            [Category("Data"), DefaultValue(""), Bindable(true)]
            public string CategoryValue
            {
                get
                {
                    return samCategoryValue;
                }

                set
                {
                    samCategoryValue = value;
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
                    // Defaults to PhoenixUtils.MyConnectionString from the field initializer;
                    // unlike DataDropDownList, there is no fallback when it is set to empty.
                    return MyConnectionString;
                }

                set
                {
                    MyConnectionString = value;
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


            /// <summary>
            /// Get/Set Custom Property
            /// </summary>

            [DefaultValue(""), Bindable(true), Category("Data")]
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

            #region COMPOSITE CONTROLS

            protected override void EnsureDataBound()
            {
                try
                {
                    // Binds only while the base flags that data is needed, so the query does not
                    // rerun once the list is bound.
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

                string strSQL = "";

                try
                {
                    //build the query string for p10 records only and where lookcat is dynamic
                    strSQL = string.Format("SELECT {0}, {1} FROM {2} Where LookUpCategory =@CategoryValue {3}", this.DataTextField, this.DataValueField, samDataTable, samExtraCondition);

                    //when DataTable is smart.p10_CodeList then sort by SortOrder
                    if (string.Equals(samDataTable, "smart.p10_CodeList", StringComparison.OrdinalIgnoreCase) &&
                        !strSQL.ToLower().Contains("order by"))
                    {
                           // The table test is case-insensitive but exact, so "SMART.P10_CODELIST"
                           // qualifies while "[smart].[p10_CodeList]" does not. The "order by"
                           // test covers the whole text, so an ExtraCondition of "ORDER BY Code"
                           // keeps its own sort and nothing is added.
                           strSQL = strSQL + " order by SortOrder";
                    }

                    //changed made for sorting alphabetical order when dataTable = "smart.p10_qry_ProcessorName";
                    if (string.Equals(samDataTable, "smart.p10_qry_ProcessorName", StringComparison.OrdinalIgnoreCase)
                            && !strSQL.ToLower().Contains("order by"))
                        {
                            // DataTable can equal only one of the two names, so at most one
                            // default sort is appended.
                            strSQL = strSQL + " order by LookUpTitle";
                        }

                    //Bind the SQL output to the Datasource
                    base.DataSource = GetDataSet(strSQL, MyConnectionString, new SqlParameter("@CategoryValue", samCategoryValue ?? ""));
                    //Populate the DropDownList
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
                    // Fill puts the rows in the DataSet's first table, which the list binds to
                    // unless DataMember names another.
                    objDataAdapter.Fill(objDataset);

                    return objDataset;

                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }

            #endregion

        }
}
