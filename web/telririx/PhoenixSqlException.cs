using System;
using System.Data.SqlClient;

namespace telririx
{
    /// <summary>
    /// A SQL error with the procedure and parameters that caused it; the SqlException is the inner
    /// exception.
    /// </summary>
    public class PhoenixSqlException : Exception
    {
        public PhoenixSqlException(string message, SqlException innerException)
            : base(message, innerException)
        {
        }
    }
}
