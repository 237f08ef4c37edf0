namespace Plugins
{
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Windows;

    class db_controls
    {
        /// <summary>
        /// Returns false on any failure, such as a missing table, a failed open or an empty name.
        /// </summary>
        private bool IsTableExisting(string table)
        {
            string connection_string = Application.Current.Properties["connection_string"].ToString();
            string query             = "select top 1 * from " + QuoteTableName(table);

            using (SqlConnection conn = new SqlConnection(connection_string))
            {
                try
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        SqlDataReader dataReader = cmd.ExecuteReader();
                        dataReader.Close();
                        return true;
                    }
                }
                catch
                {
                    conn.Close();
                    return false;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        private static string QuoteTableName(string table)
        {
            if (string.IsNullOrEmpty(table))
            {
                return string.Empty;
            }

            // Each dot-separated part is bracketed and inner ']' is doubled, e.g.
            // "dbo.[Work]Periods" becomes "[dbo].[Work]]Periods]".
            string[] parts = table.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = "[" + parts[i].Trim().TrimStart('[').TrimEnd(']').Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

        public void logging(string log)
        {
            // The path is relative, so log.txt is appended to in the current working directory.
            StreamWriter streamWriter = new StreamWriter("log.txt",true);
            streamWriter.WriteLine(System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + log);
            streamWriter.Close();
        }

        /// <summary>
        /// Returns StartDate and EndDate of the newest work period only once per Id. The list is
        /// empty when that period's StartDate equals its EndDate, when its Id equals the stored
        /// sonid, or on any exception.
        /// </summary>
        public List<string> gonsonukontrol()
        {
            List<string> dizi = new List<string>();
            try
            {
                string connection_string = Application.Current.Properties["connection_string"].ToString();
                SqlConnection baglanti   = new SqlConnection(connection_string);
                baglanti.Open();

                SqlCommand    cmd        = new SqlCommand("select top 1 Id,StartDate,EndDate from WorkPeriods order by Id desc", baglanti);
                cmd.CommandType          = CommandType.Text;

                SqlDataAdapter da        = new SqlDataAdapter(cmd);
                SqlDataReader reader     = cmd.ExecuteReader();

                while (reader.Read())
                {
                    if (reader["StartDate"].ToString() != reader["EndDate"].ToString())
                    {
                        string guncelid  = reader["Id"].ToString();
                        string sistemid  = Plugins.Properties.Settings.Default.sonid;

                        if (guncelid != sistemid)
                        {
                            dizi.Add(reader["StartDate"].ToString());
                            dizi.Add(reader["EndDate"].ToString());

                            // The Id is saved as soon as the dates are collected, so a later call
                            // returns an empty list for the same period.
                            Plugins.Properties.Settings.Default.sonid = guncelid;
                            Plugins.Properties.Settings.Default.Save();
                        }
                        else
                        {
                            // Yeni Data YOK
                        }
                    }
                }

                reader.Close();
                baglanti.Close();
                
                return dizi;
            }
            catch (System.Exception)
            {
                return dizi;
            }
        } 

    }
}
