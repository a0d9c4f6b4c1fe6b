/*
 * Static helpers that run stored procedures in the [smart] schema against the SAMAudit connection
 * string and bind the results to Web Forms controls. Parallel name and value arrays become
 * procedure parameters, and a length mismatch raises ArgumentException. The dropdown, list box,
 * grid and detail binders bind a PhoenixSqlDataSource built by sub_GetData. The scalar, non-query
 * and DataTable runners go through sub_GetCommand, which opens a connection and hands the prepared
 * command to a delegate. SqlExceptions are rethrown as PhoenixSqlException with the control ID,
 * the procedure and each parameter in the message.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;
using telririx;
using System.Configuration.Internal;

public class PhoenixUtils
{
    /// <summary>
    /// These are read once, when the class is first used. A missing entry makes the type
    /// initializer fail, so every member of the class then throws.
    /// </summary>
    public static String MyConnectionString = ConfigurationManager.ConnectionStrings["SAMAudit"].ConnectionString;
    public static String ReportConnectionString = ConfigurationManager.ConnectionStrings["SAMReport"].ConnectionString;
    public static String ImportConnectionString = ConfigurationManager.ConnectionStrings["SAMImport"].ConnectionString;

    /// <summary>
    /// The returned source holds only the connection string and procedure name, and no query runs
    /// here. The connection opened in the using block is closed before the method returns.
    /// </summary>
    public static telririx.PhoenixSqlDataSource sub_GetData(String mStoredProcedure)
    {
        
        // The schema prefix is added here, so callers pass a bare name: "GetUsers" becomes
        // "[smart].GetUsers".
        mStoredProcedure = "[smart]." + mStoredProcedure;
        
        using (SqlConnection myConnection = new SqlConnection(MyConnectionString))
        {
            myConnection.Open();
            telririx.PhoenixSqlDataSource MySource = new telririx.PhoenixSqlDataSource();
            MySource.ConnectionString = MyConnectionString;
            MySource.SelectCommand = mStoredProcedure;
            MySource.SelectCommandType = SqlDataSourceCommandType.StoredProcedure;
            return MySource;
        }
    }

    public static telririx.PhoenixSqlDataSource sub_GetData(String mStoredProcedure, String[] paramNames, String[] paramValues)
    {
        
        mStoredProcedure = "[smart]." + mStoredProcedure;

        
        using (SqlConnection myConnection = new SqlConnection(MyConnectionString))
        {
            myConnection.Open();

            telririx.PhoenixSqlDataSource MySource = new telririx.PhoenixSqlDataSource();
            MySource.ConnectionString = MyConnectionString;
            MySource.SelectCommand = mStoredProcedure;
            MySource.SelectCommandType = SqlDataSourceCommandType.StoredProcedure;
            // Each parameter becomes a string-typed select parameter. Arrays of different lengths
            // throw ArgumentException before anything is bound.
            MySource = sub_AddSelectParameters(MySource, paramNames, paramValues);
            return MySource;
        }
    }

    

    //generic way to excute for any return tyhe
    public static T sub_GetCommand<T>(String mStoredProcedure, String[] paramNames, String[] paramValues, Func<SqlCommand, T> functionToRun)
    {

        try
        {
            // The prefixed name is reassigned to the same variable, so the catch below reports the
            // full name that was sent.
            mStoredProcedure = "[smart]." + mStoredProcedure;
            using (SqlConnection myConnection = new SqlConnection(MyConnectionString))
            {
                myConnection.Open();
                SqlCommand MyCommand = new SqlCommand(mStoredProcedure, myConnection);
                MyCommand.CommandType = CommandType.StoredProcedure;

                // Names and values are paired by index. AddWithValue with a string value sends a
                // string parameter, and the procedure's declared types decide any conversion.
                if (paramNames.Length == paramValues.Length)
                {
                    for (int i = 0; i < paramNames.Length; i++)
                    {
                        MyCommand.Parameters.AddWithValue(paramNames[i], paramValues[i]);
                    }
                }
                else
                {
                    // This is thrown inside the try but is not a SqlException, so it reaches the
                    // caller unwrapped.
                    throw new ArgumentException();
                }

                // The delegate runs while the connection is still open. Whatever it returns must
                // not need the connection, because the using block closes it right after.
                return functionToRun(MyCommand);

                
            }


        }
        catch (SqlException sqlex)
        {
            // Only SqlException is wrapped. Each parameter is listed with "@" in front of its
            // name, e.g. "Parameter 1: @Id = 5".
            String ErrorMessage = "\r\nStored Procedure: " + mStoredProcedure + "\r\n";
            for (int i = 0; i < paramNames.Length; i++)
            {
                ErrorMessage += "Parameter " + (i + 1) + ": @" + paramNames[i] + " = " + paramValues[i] + "\r\n";
            }
            throw new telririx.PhoenixSqlException(ErrorMessage, sqlex);
        }
    }

    /// <summary>
    /// The procedure's result must have a LookupTitle column for the text and a LookupCode column
    /// for the value. The WithNumber variant below uses LookupNo instead.
    /// </summary>
    public static void sub_DropDownWithCode(DropDownList mComboBox, String mStoredProcedure, String[] paramNames, String[] paramValues)
    {
        sub_DropDown(mComboBox, mStoredProcedure, paramNames, paramValues, "LookupTitle", "LookupCode");
    }

    public static void sub_DropDownWithNumber(DropDownList mComboBox, String mStoredProcedure, String[] paramNames, String[] paramValues)
    {
        sub_DropDown(mComboBox, mStoredProcedure, paramNames, paramValues, "LookupTitle", "LookupNo");
    }
    
    /// <summary>
    /// The field names are set before DataSource and DataBind, because binding reads them to build
    /// each item. Only SqlException is wrapped. An ArgumentException from mismatched arrays passes
    /// through as it is.
    /// </summary>
    public static void sub_DropDown(DropDownList mComboBox, String mStoredProcedure, String[] paramNames, String[] paramValues,
                                    String DataTextField, String DataValueField)
    {
        try
        {
            
            mComboBox.DataTextField = DataTextField;
            mComboBox.DataValueField = DataValueField;

            mComboBox.DataSource = sub_GetData(mStoredProcedure, paramNames, paramValues);
            mComboBox.DataBind();
        }
        catch (SqlException sqlex)
        {
            String ErrorMessage = "\r\nID: " + mComboBox.ID + "\r\nStored Procedure: " + mStoredProcedure + "\r\n";
            for (int i = 0; i < paramNames.Length; i++)
            {
                ErrorMessage += "Parameter " + (i + 1) + ": @" + paramNames[i] + " = " + paramValues[i] + "\r\n";
            }
            ErrorMessage += "DataTextField: " + DataTextField;
            ErrorMessage += " DataValueField: " + DataValueField;
            throw new telririx.PhoenixSqlException(ErrorMessage, sqlex);
        }
    }
    /// <summary>
    /// Only DataBind is inside the try, so only SqlExceptions raised while binding get the grid ID
    /// and procedure name attached. This overload has no parameters to list.
    /// </summary>
    public static void sub_GridView(GridView mGridview, String mStoredProcedure)
    {
        mGridview.DataSource = sub_GetData(mStoredProcedure);
        try
        {
            mGridview.DataBind();
        }
        catch (SqlException sqlex)
        {
            String ErrorMessage = "\r\nID: " + mGridview.ID + "\r\nStored Procedure: " + mStoredProcedure + "\r\n";
            throw new telririx.PhoenixSqlException(ErrorMessage, sqlex);
        }
    }

    public static void sub_GridView(GridView mGridview, String mStoredProcedure, String[] paramNames, String[] paramValues)
    {
        mGridview.DataSource = sub_GetData(mStoredProcedure, paramNames, paramValues);
        try
        {
            mGridview.DataBind();
        }
        catch (SqlException sqlex)
        {
            String ErrorMessage = "\r\nID: " + mGridview.ID + "\r\nStored Procedure: " + mStoredProcedure + "\r\n";
            for (int i = 0; i < paramNames.Length; i++)
            {
                ErrorMessage += "Parameter " + (i + 1) + ": @" + paramNames[i] + " = " + paramValues[i] + "\r\n";
            }
            throw new telririx.PhoenixSqlException(ErrorMessage, sqlex);
        }
    }

    /// <summary>
    /// This follows the same pattern as the parameterized sub_GridView, for a DetailsView.
    /// </summary>
    public static void sub_DetailView(DetailsView mDetailView, String mStoredProcedure, String[] paramNames, String[] paramValues)
    {
        mDetailView.DataSource = sub_GetData(mStoredProcedure, paramNames, paramValues);
        try
        {
            mDetailView.DataBind();
        }
        catch (SqlException sqlex)
        {
            String ErrorMessage = "\r\nID: " + mDetailView.ID + "\r\nStored Procedure: " + mStoredProcedure + "\r\n";
            for (int i = 0; i < paramNames.Length; i++)
            {
                ErrorMessage += "Parameter " + (i + 1) + ": @" + paramNames[i] + " = " + paramValues[i] + "\r\n";
            }
            throw new telririx.PhoenixSqlException(ErrorMessage, sqlex);
        }
    }

    public static void sub_StoredProcedure_NonQuery(String mStoredProcedure, String[] paramNames, String[] paramValues)
    {
        // The returned true is discarded. It exists only because sub_GetCommand needs a result
        // type.
        Func<SqlCommand, bool> functionToRun = (command) =>
        {
            command.ExecuteNonQuery();
            return true;
        };
        sub_GetCommand(mStoredProcedure, paramNames, paramValues, functionToRun);
    }

    public static String sub_StoredProcedure_Scalar(String mStoredProcedure, String[] paramNames, String[] paramValues)
    {
        Func<SqlCommand, String> functionToRun = (command) =>
        {
            // ExecuteScalar gives null when there are no rows and DBNull when the first column is
            // NULL. Both come back as "", since DBNull.ToString() is empty.
            return (command.ExecuteScalar() ?? "").ToString();
        };
        return sub_GetCommand(mStoredProcedure, paramNames, paramValues, functionToRun);
    }

    public static DataTable sub_StoredProcedure_DataTable(String mStoredProcedure, String[] paramNames, String[] paramValues)
    {
        Func<SqlCommand, DataTable> functionToRun = (command) =>
        {
            // The reader is drained into the table before sub_GetCommand closes the connection, so
            // the table stays usable afterwards.
            SqlDataReader reader = command.ExecuteReader();
            DataTable dataTable = new DataTable();
            dataTable.Load(reader);
            reader.Close();
            return dataTable;
        };
        return sub_GetCommand(mStoredProcedure, paramNames, paramValues, functionToRun);
    }

    /// <summary>
    /// Every value is typed as String, which leaves conversion to the procedure's parameter types.
    /// The source is changed in place and also returned.
    /// </summary>
    protected static telririx.PhoenixSqlDataSource sub_AddSelectParameters(telririx.PhoenixSqlDataSource MySource, String[] paramNames, String[] paramValues)
    {
        if (paramNames.Length == paramValues.Length)
        {
            for (int i = 0; i < paramNames.Length; i++)
            {
                MySource.SelectParameters.Add(paramNames[i], TypeCode.String, paramValues[i]);
            }
        }
        else
        {
            throw new ArgumentException();
        }

        return MySource;
    }

    /// <summary>
    /// LookupTitle is always the text field. Only the value column differs between the WithCode and
    /// WithNumber variants.
    /// </summary>
    public static void sub_ListBoxWithCode(ListBox mListBox, String mStoredProcedure, String[] paramNames, String[] paramValues)
    {
        sub_ListBox(mListBox, mStoredProcedure, paramNames, paramValues, "LookupCode");
    }

    public static void sub_ListBoxWithNumber(ListBox mListBox, String mStoredProcedure, String[] paramNames, String[] paramValues)
    {
        sub_ListBox(mListBox, mStoredProcedure, paramNames, paramValues, "LookupNo");
    }

    public static void sub_ListBox(ListBox mListBox, String mStoredProcedure, String[] paramNames, String[] paramValues, String dataValueField)
    {
        try
        {

            mListBox.DataTextField = "LookupTitle";
            mListBox.DataValueField = dataValueField;

            mListBox.DataSource = sub_GetData(mStoredProcedure, paramNames, paramValues);
            mListBox.DataBind();
        }
        catch (SqlException sqlex)
        {
            String ErrorMessage = "\r\nID: " + mListBox.ID + "\r\nStored Procedure: " + mStoredProcedure + "\r\n";
            for (int i = 0; i < paramNames.Length; i++)
            {
                ErrorMessage += "Parameter " + (i + 1) + ": @" + paramNames[i] + " = " + paramValues[i] + "\r\n";
            }
            ErrorMessage += "DataValueField: " + dataValueField;
            throw new telririx.PhoenixSqlException(ErrorMessage, sqlex);
        }
    }

    /// <summary>
    /// Columns whose item CSS class contains "hidden" as a substring, or whose header is empty, are
    /// hidden before UtilsForGridview.ExportToExcel runs. A class such as "col hidden-print" also
    /// matches. Other exceptions are dropped, so a failed export lets the page render normally.
    /// </summary>
    public static void exportToExcel(System.Web.UI.WebControls.GridView gv, string filename)
    {
        try
        {
            foreach (System.Web.UI.WebControls.DataControlField column in gv.Columns)
            {
                // This hides the columns that are hidden for print too
                if (column.ItemStyle.CssClass.Contains("hidden") || column.HeaderText == "")
                {

                    column.Visible = false;
                }
            }
            UtilsForGridview.ExportToExcel(gv, filename);
        }
        catch (System.Threading.ThreadAbortException)
        {
            // .NET raises Response.End's abort again after the catch below; Mono does not always (after
            // its thread served a 404, say), and the page would then render into the download.
            throw;
        }
        catch (Exception)
        {
        }

    }




    /// <summary>
    /// The validator's ControlToValidate ID is looked up among the validator parent's controls. The
    /// text must be exactly two-digit month, two-digit day and four-digit year. One-digit months or
    /// days are rejected, and with DateTimeStyles.None so is surrounding whitespace.
    /// </summary>
    public static void ValidateDate(object source, ServerValidateEventArgs args)
    {
        
        String ControlToValidate = ((CustomValidator)source).ControlToValidate;

        TextBox txtb = ((CustomValidator)source).Parent.FindControl(ControlToValidate) as TextBox;

        DateTime OutDateTime;
        args.IsValid = DateTime.TryParseExact(txtb.Text, "MM/dd/yyyy", new CultureInfo("en-US"), DateTimeStyles.None, out OutDateTime);
    }

    /// <summary>
    /// This uses the same lookup, but a 24-hour time must follow a single space. A date with no
    /// time fails here although ValidateDate accepts it.
    /// </summary>
    public static void ValidateDateTime(object source, ServerValidateEventArgs args)
    {
        
        String ControlToValidate = ((CustomValidator)source).ControlToValidate;

        TextBox txtb = ((CustomValidator)source).Parent.FindControl(ControlToValidate) as TextBox;

        DateTime OutDateTime;
        args.IsValid = DateTime.TryParseExact(txtb.Text, "MM/dd/yyyy HH:mm", new CultureInfo("en-US"), DateTimeStyles.None, out OutDateTime);
    }

    /// <summary>
    /// Unlike sub_DropDown, this loads the rows into a DataTable, clears the existing items and
    /// adds items by hand. LookupTitle and LookupCode must exist. IsDefault is optional and is
    /// checked per row, and every row whose IsDefault is "1" is marked selected.
    /// </summary>
    public static void sub_List(ListControl list, String mStoredProcedure, String[] paramNames, String[] paramValues)
    {
        DataTable dataTable = sub_StoredProcedure_DataTable(mStoredProcedure, paramNames, paramValues);
        list.Items.Clear();
        foreach (DataRow dataRow in dataTable.Rows)
        {
            list.Items.Add(new ListItem(dataRow["LookupTitle"].ToString(), dataRow["LookupCode"].ToString()));
            if (dataTable.Columns.Contains("IsDefault") && dataRow["IsDefault"].ToString() == "1")
            {
                list.Items[list.Items.Count-1].Selected = true;
            }
        }

    }

}
