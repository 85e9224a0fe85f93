/*
 * Runs SQL text against PostgreSQL over one Npgsql connection per instance, rewriting SQL
 * Server-style EXEC calls into function selects. Failures come back through the ref error code and
 * message rather than as exceptions. The connection opens on the first query and stays open across
 * calls until CloseConnection is called.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Npgsql;

namespace GenericDBManipulation
{
    public class DataFetcher
    {
        private NpgsqlConnection conn;

        public DataFetcher(string strConnString)
        {
            conn = new NpgsqlConnection(strConnString);
        }

        // runs the query on PostgreSQL; a SQL Server call "EXEC proc 'a', 'b'" runs as "SELECT * FROM proc('a', 'b')"
        public DataSet ExecuteDataSet(string strQuery, ref int nErrCode, ref string strErrMsg)
        {
            DataSet ds = new DataSet();
            // The pattern is anchored, so only a query that begins with EXEC is rewritten;
            // Singleline lets the argument text span line breaks.
            Match m = Regex.Match(strQuery, @"^\s*EXEC\s+(\w+)\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success)
            {
                strQuery = "SELECT * FROM " + m.Groups[1].Value + "(" + m.Groups[2].Value.Trim() + ")";
            }
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                using (NpgsqlDataAdapter da = new NpgsqlDataAdapter(strQuery, conn))
                {
                    da.Fill(ds);
                }
            }
            catch (Exception ex)
            {
                // Replacing the DataSet drops any tables filled before the failure, so callers see
                // no tables on error; on success nErrCode is left as passed in.
                ds = new DataSet();
                nErrCode = -1;
                strErrMsg = ex.Message;
            }
            return ds;
        }

        public void CloseConnection()
        {
            conn.Close();
        }
    }
}
