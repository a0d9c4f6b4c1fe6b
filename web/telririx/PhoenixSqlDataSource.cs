using System.Web.UI;
using System.Web.UI.WebControls;

namespace telririx
{
    /// <summary>
    /// The data source that the pages and PhoenixUtils bind through: a SqlDataSource.
    /// </summary>
    [ToolboxData("<{0}:PhoenixSqlDataSource runat=server></{0}:PhoenixSqlDataSource>")]
    public class PhoenixSqlDataSource : SqlDataSource
    {
    }
}
