/*
 * Persists small strings as files in the app's personal folder and converts between DataTable and
 * flat JSON text. write_data and load_data use the file name as the key, as the activities do with
 * user_id and user_password. Both converters are hand-written string scanners with no JSON
 * library. DataTableToJSONWithStringBuilder writes an array of objects with every value quoted,
 * and JsonStringToDataTable splits a reply on braces, commas and colons into string columns.
 */
using Android.App;
using Android.Content;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
namespace BradeTro
{
    class load_data_from_local
    {
        /// <summary>
        /// Overwrites any existing file because append is false; an empty string leaves an empty
        /// file rather than removing it.
        /// </summary>
        public void write_data(string data,string file_name)
        {
            string target_folder = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string resultFile = Path.Combine(target_folder, file_name);
            
            using (StreamWriter writer = new StreamWriter(resultFile, false))
            {
                writer.Write(data);
            }
        }
        /// <summary>
        /// Any failure, such as a missing file, is swallowed and yields an empty string.
        /// </summary>
        public String load_data(string file_name)
        {
            string loaded_data = "";
            try
            {
                string target_folder = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string inputFile = Path.Combine(target_folder, file_name);

                using (StreamReader reader = new StreamReader(inputFile))
                {
                    loaded_data = reader.ReadToEnd();
                }
            }
            catch { }
            return loaded_data;
        }











        /*convertied functions to json string */

        public string DataTableToJSONWithStringBuilder(DataTable table)
        {
            // An empty table returns an empty string, not []; a table with columns A, B and one
            // row 1, x returns [{"A":"1","B":"x"}].
            var JSONString = new StringBuilder();
            if (table.Rows.Count > 0)
            {
                JSONString.Append("[");
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    JSONString.Append("{");
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        // Only the last column is written without a trailing comma; each value
                        // goes through ToString inside quotes, so numbers come out as strings.
                        if (j < table.Columns.Count - 1)
                        {
                            JSONString.Append("\"" + table.Columns[j].ColumnName + "\":" + "\"" + table.Rows[i][j].ToString() + "\",");
                        }
                        else if (j == table.Columns.Count - 1)
                        {
                            JSONString.Append("\"" + table.Columns[j].ColumnName + "\":" + "\"" + table.Rows[i][j].ToString() + "\"");
                        }
                    }
                    // Likewise only the last row's object is closed without a comma.
                    if (i == table.Rows.Count - 1)
                    {
                        JSONString.Append("}");
                    }
                    else
                    {
                        JSONString.Append("},");
                    }
                }
                JSONString.Append("]");
            }
            return JSONString.ToString();
        }











        /*convertied functions to data table */

        public DataTable JsonStringToDataTable(string jsonString)
        {
            DataTable dt = new DataTable();
            // Removing every square bracket and splitting on },{ gives one chunk per object, e.g.
            // [{"a":"1"},{"a":"2"}] becomes {"a":"1" and "a":"2"}.
            string[] jsonParts = Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");
            List<string> ColumnsName = new List<string>();
            foreach (string jp in jsonParts)
            {
                // Column names come from the first object only, since the break below stops the
                // loop; keys found only in later objects throw when nr[n] is set and are skipped
                // by the catch.
                string[] propData = Regex.Split(jp.Replace("{", "").Replace("}", ""), ",");
                foreach (string rowData in propData)
                {
                    try
                    {
                        string pair = rowData.Replace("\r\n", "");
                        pair = pair.Trim();
                        int idx = pair.IndexOf(":");
                        // Cutting at idx - 1 drops the key's closing quote, and Replace removes
                        // the opening one: for "Message":"ok", idx is 9 and the name is Message. A
                        // piece with no colon has idx -1, so Substring throws and the piece is
                        // skipped.
                        string n = pair.Substring(0, idx - 1).Replace("\"", "");
                        if (!ColumnsName.Contains(n))
                        {
                            ColumnsName.Add(n);
                        }
                    }
                    catch { }
                }
                break;
            }
            foreach (string AddC in ColumnsName)
            {
                dt.Columns.Add(AddC);
            }
            foreach (string jp in jsonParts)
            {
                string[] propData = Regex.Split(jp.Replace("{", "").Replace("}", ""), ",");
                DataRow nr = dt.NewRow();
                foreach (string rowData in propData)
                {
                    try
                    {
                        string pair = rowData.Replace("\r\n", "");
                        pair = pair.Trim();
                        int idx = pair.IndexOf(":");
                        string n = pair.Substring(0, idx - 1).Replace("\"", "");
                        // The value is everything after the first colon with all quotes removed,
                        // so "ok" becomes ok.
                        string v = pair.Substring(idx + 1).Replace("\"", "");
                        nr[n] = v;
                    }
                    catch { }
                }
                // A row is added for every chunk even if no field was set; an empty input gives no
                // columns and one empty row, so callers indexing a named column get an exception.
                dt.Rows.Add(nr);
            }
            return dt;
        }



    }
}
