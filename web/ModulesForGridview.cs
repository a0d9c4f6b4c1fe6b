/*
 * Finds the page and row of a paged GridView that show a given value. It rebinds the grid one page
 * at a time and compares the trimmed text of a named LinkButton in each row. The result goes to
 * NewPageIndex and NewRowIndex, which stay -1 when nothing matches. Any exception is stored as its
 * message in ErrrorMessage instead of being thrown.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;

public class ModulesForGridview
{
    private int _NewPageIndex;
    private int _NewRowIndex;
    private string _ErrrorMessage;

    public virtual int NewPageIndex
    {
        get {return _NewPageIndex;}
        set { _NewPageIndex = value;}
    }
    public virtual int NewRowIndex
    {
        get { return _NewRowIndex; }
        set { _NewRowIndex = value; }
    }

    public virtual string ErrrorMessage
    {
        get { return _ErrrorMessage; }
        set { _ErrrorMessage =  value; }
    }
    
	public void GetNewIndexofSelectedRow(GridView gv,string SelectedValue, string columnId)
	{
        try
        {
            NewPageIndex = -1;
            NewRowIndex = -1;
            // An empty SelectedValue skips the search and leaves both indexes at -1. A null one
            // throws inside the try, and its message ends up in ErrrorMessage.
            if (SelectedValue.Length > 0)
            {
                for (int i = 0; i < gv.PageCount; i++)
                {
                    // Setting PageIndex and then calling DataBind is what fills gv.Rows with that
                    // page's rows. The grid is left on the page where the value was found, or on
                    // the last page searched.
                    gv.PageIndex = i;
                    gv.DataBind();

                    foreach (GridViewRow gvr in gv.Rows)
                    {
                        if (((LinkButton)gvr.FindControl(columnId)).Text.Trim() == SelectedValue.Trim())
                        {
                            NewPageIndex = i;
                            NewRowIndex = gvr.RowIndex;
                            break;
                        }

                    }

                    // NewPageIndex stays -1 until the value is found, so the search stops at the page
                    // that holds it. Errors, including a row without the named LinkButton, are kept
                    // in ErrrorMessage.
                    if (NewPageIndex != -1) { break; }
                }
            }

        }
        catch (Exception ex)
        {
            ErrrorMessage = ex.Message;
        }

	}

    

}
