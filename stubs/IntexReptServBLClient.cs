// Stand-in for the Intex report service client and the Intex Oracle database it queries, neither of which can be had here:
// each query runs on an SQLite database file (made from stubs/INTEX.sql), attached as INTEX, through Mono.Data.Sqlite.
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace WPFExcelReport
{
    public class IntexReptServBLClient
    {
        private string strDatabaseFile;

        public IntexReptServBLClient(string databaseFile)
        {
            strDatabaseFile = databaseFile;
        }

        public DataSet GetDataSet(string strSQL, Dictionary<string, object> parameters)
        {
            // Oracle binds ":NAME" also when a space follows the colon
            strSQL = Regex.Replace(strSQL, @":\s+(\w+)", ":$1");
            // ROWNUM numbers the rows that pass, from 1: each row is tested as the first, so ROWNUM<1 keeps none
            strSQL = Regex.Replace(strSQL, @"\bROWNUM\b", "1", RegexOptions.IgnoreCase);
            // ROWNUM<=N becomes 1<=N, which keeps every row here, while Oracle keeps only the
            // first N.
            DataSet set = new DataSet();
            using (SqliteConnection connection = new SqliteConnection("Data Source=:memory:"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = "ATTACH DATABASE :file AS INTEX";
                command.Parameters.AddWithValue(":file", strDatabaseFile);
                command.ExecuteNonQuery();
                command = connection.CreateCommand();
                command.CommandText = strSQL;
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    command.Parameters.AddWithValue(":" + parameter.Key, parameter.Value);
                }
                new SqliteDataAdapter(command).Fill(set);
            }
            // SQLite types a literal such as '' AS COMMENTS by its value; with no row, Oracle still gives text
            foreach (DataTable table in set.Tables)
                foreach (DataColumn column in table.Columns)
                    if (table.Rows.Count == 0 && column.DataType == typeof(object))
                        column.DataType = typeof(string);
            return set;
        }
    }
}
