/*
 * Keeps the plug-in's own SQL Server tables of orders, products and portions, looks values up in
 * them and in the POS tables, and sends GraphQL mutations to the message server to create products
 * and refresh tickets. Every database call reads the connection string from
 * Application.Current.Properties, opens its own connection and disposes it when done, so no
 * connection is shared between calls. dbuygunmu should run before the insert and lookup methods,
 * because it creates the tables they use. The SQL helpers bind values by position as @p0, @p1 and
 * so on. gonsonukontrol reports the latest work period whose start and end differ, once per period
 * id, and remembers that id in the user settings.
 */
namespace Plugins
{
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Net;
    using System.Windows;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Has no fields; all state lives in Application.Current.Properties, the database and the user
    /// settings.
    /// </summary>
    class db_controls
    {
        /// <summary>
        /// Probes a table by selecting one row from it. Any exception, whether from a missing
        /// table, a wrong name or an unreachable server, becomes false, so callers cannot tell
        /// these cases apart.
        /// </summary>
        private bool IsTableExisting(string table)
        {
            string connection_string = Application.Current.Properties["connection_string"].ToString();
            // The name is bracket-quoted before being joined into the text, because a table name
            // cannot be bound as a parameter.
            string query             = "select top 1 * from " + QuoteTableName(table);

            using (SqlConnection conn = new SqlConnection(connection_string))
            {
                try
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        // Only the execution matters, so the reader is closed without reading any
                        // rows; an empty table still counts as existing.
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

        /// <summary>
        /// Quotes each dot-separated part separately, so dbo.my]tbl becomes [dbo].[my]]tbl] and
        /// [Orders] stays [Orders]. An empty or null name yields an empty string.
        /// </summary>
        private static string QuoteTableName(string table)
        {
            if (string.IsNullOrEmpty(table))
            {
                return string.Empty;
            }

            string[] parts = table.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                // Existing outer brackets are stripped first so they are not doubled; an inner ]
                // is then doubled to ]] so it cannot close the quoted name early.
                parts[i] = "[" + parts[i].Trim().TrimStart('[').TrimEnd(']').Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

        /// <summary>
        /// Sets the "resta_timer" flag to "0" when absent, then creates the plug-in's own tables
        /// that are missing. Leaves quietly when no connection string is stored yet or the
        /// database cannot be reached.
        /// </summary>
        public void dbuygunmu()
        {
            // Set before the connection check, so the flag exists even when no database is
            // configured.
            if (Application.Current.Properties["resta_timer"] == null)
            {
                Application.Current.Properties["resta_timer"] = "0";
            }

            if (Application.Current.Properties["connection_string"] == null)
            {
                return;
            }

            // Each row pairs a table name with the statement that creates it; column 0 is probed,
            // and column 1 runs only when the probe returns false.
            string[,] tablolar =
            {
                { "in_melsatro_orders",   "create table in_melsatro_orders (id int identity(1,1) primary key, melsatro_order_id nvarchar(50), accepted_at nvarchar(50), status nvarchar(50), total nvarchar(50), full_name nvarchar(250), phone nvarchar(50))" },
                { "in_melsatro_products", "create table in_melsatro_products (melsatro_product_id int, samba_product_id int, name nvarchar(250), price nvarchar(50))" },
                { "in_melsatro_portions", "create table in_melsatro_portions (melsatro_portion_id int, external_id int, samba_product_id int, name nvarchar(250), price nvarchar(50))" }
            };

            // The try wraps the whole loop. If the server is unreachable, the probe returns false,
            // the create statement then throws, and the remaining tables are skipped.
            try
            {
                for (int i = 0; i < tablolar.GetLength(0); i++)
                {
                    if (!IsTableExisting(tablolar[i, 0]))
                    {
                        sorgucalistir(tablolar[i, 1]);
                    }
                }
            }
            catch (System.Exception)
            {
                // Veritabanına ulaşılamadı
            }
        }

        public void orderekle(string id, string total, string fullName, string phone, string acceptedAt, string status)
        {
            // Values follow the column list rather than the method's parameters, so acceptedAt
            // goes second to fill @p1 although it is the fifth argument.
            sorgucalistir("insert into in_melsatro_orders (melsatro_order_id, accepted_at, status, total, full_name, phone) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                          id, acceptedAt, status, total, fullName, phone);
        }

        public void orderguncelle(string id, string status)
        {
            // Updates every row carrying that order id, since melsatro_order_id is not declared
            // unique.
            sorgucalistir("update in_melsatro_orders set status = @p0 where melsatro_order_id = @p1", status, id);
        }

        public void urunekle(int melsatroProductId, int sambaProductId, string name, string price)
        {
            sorgucalistir("insert into in_melsatro_products (melsatro_product_id, samba_product_id, name, price) values (@p0, @p1, @p2, @p3)",
                          melsatroProductId, sambaProductId, name, price);
        }

        /// <summary>
        /// The name stored for the ordering-service product, "" when it has no row.
        /// </summary>
        public string sambaurunbul(int melsatroProductId)
        {
            return degerbul("select top 1 name from in_melsatro_products where melsatro_product_id = @p0", melsatroProductId);
        }

        /// <summary>
        /// The Id of the POS product with that name, as text, "" when there is none.
        /// </summary>
        public string sambaurunisimbul(string name)
        {
            // Reads the POS table MenuItems rather than the plug-in's tables; with duplicate
            // names, top 1 without an order by returns any one of the matches.
            return degerbul("select top 1 Id from MenuItems where Name = @p0", name);
        }

        public void porsiyonekle(int melsatroPortionId, int externalId, int sambaProductId, string name, string price)
        {
            sorgucalistir("insert into in_melsatro_portions (melsatro_portion_id, external_id, samba_product_id, name, price) values (@p0, @p1, @p2, @p3, @p4)",
                          melsatroPortionId, externalId, sambaProductId, name, price);
        }

        /// <summary>
        /// The id of the stored size with that name for that POS product, "" when there is none.
        /// </summary>
        public string porsiyonisimbul(string name, string sambaProductId)
        {
            return degerbul("select top 1 melsatro_portion_id from in_melsatro_portions where name = @p0 and samba_product_id = @p1", name, sambaProductId);
        }

        /// <summary>
        /// The name stored for the ordering-service size, "" when there is none.
        /// </summary>
        public string porsiyonbul(string melsatroPortionId)
        {
            return degerbul("select top 1 name from in_melsatro_portions where melsatro_portion_id = @p0", melsatroPortionId);
        }

        /// <summary>
        /// Creates the product in the POS through the message server and returns its new id.
        /// </summary>
        public int gqlurunekle(string token, string name, string group, string price)
        {
            return gqlurunyaz(token, name, group, price, "");
        }

        /// <summary>
        /// Like gqlurunekle, with one portion per row of the table (columns Name and Price).
        /// </summary>
        public int gqlporsiyonluurunekle(string token, string name, string group, string price, DataTable portions)
        {
            // Each row becomes one GraphQL object literal written as text.
            List<string> porsiyonlar = new List<string>();
            foreach (DataRow satir in portions.Rows)
            {
                // Commas in the price become dots, so 12,50 is sent as the number 12.50. The price
                // goes in unquoted, while the name passes through MelsaTro.ToGraphqlString.
                porsiyonlar.Add("{name:" + MelsaTro.ToGraphqlString(satir["Name"].ToString()) + ",price:" + satir["Price"].ToString().Replace(",", ".") + "}");
            }
            // Two rows, Small at 10,5 and Large at 14, give
            // ,portions:[{name:...,price:10.5},{name:...,price:14}], which gqlurunyaz appends
            // right after the product price.
            return gqlurunyaz(token, name, group, price, ",portions:[" + string.Join(",", porsiyonlar) + "]");
        }

        /// <summary>
        /// Tells the terminals to refresh their tickets, so a new ticket shows at once.
        /// </summary>
        public void postrefresh(string token)
        {
            gqlgonder(token, "mutation m {postTicketRefreshMessage(id:0){id}}");
        }

        private int gqlurunyaz(string token, string name, string group, string price, string porsiyonlar)
        {
            // porsiyonlar follows the price argument, so the empty string from gqlurunekle yields
            // a mutation with only name, groupCode and price.
            string cevap = gqlgonder(token, "mutation m {addProduct(name:" + MelsaTro.ToGraphqlString(name) + ",groupCode:" + MelsaTro.ToGraphqlString(group)
                                            + ",price:" + price.Replace(",", ".") + porsiyonlar + "){id}}");
            // The new id is read from data.addProduct.id; a reply without that path, such as one
            // carrying only errors, throws instead of returning.
            return JObject.Parse(cevap)["data"]["addProduct"]["id"].ToObject<int>();
        }

        /// <summary>
        /// Posts a GraphQL query to the message server with the Bearer token and returns the reply.
        /// </summary>
        private string gqlgonder(string token, string query)
        {
            WebClient wc = new WebClient();
            wc.Encoding = System.Text.Encoding.UTF8;
            wc.Headers.Add("Authorization", "Bearer " + token);
            // The body is JSON, so the content type is set to match; the token goes in a standard
            // Bearer authorization header.
            wc.Headers[HttpRequestHeader.ContentType] = "application/json";

            var body = new Dictionary<string, string> { { "query", query } };
            // UploadString sends a POST to the mesaj_sunucu property with /api/graphql appended,
            // and the body is a JSON object whose only key is query. HTTP errors reach the caller
            // as WebException.
            return wc.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString() + "/api/graphql", JsonConvert.SerializeObject(body));
        }

        /// <summary>
        /// Runs the statement with its values bound to @p0, @p1 and so on.
        /// </summary>
        private void sorgucalistir(string query, params object[] degerler)
        {
            // Throws when connection_string is not set; only dbuygunmu checks for that first.
            string connection_string = Application.Current.Properties["connection_string"].ToString();
            using (SqlConnection baglanti = new SqlConnection(connection_string))
            using (SqlCommand cmd = parametreli(query, baglanti, degerler))
            {
                baglanti.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first column of the first row as text, "" when there is no row.
        /// </summary>
        private string degerbul(string query, params object[] degerler)
        {
            string connection_string = Application.Current.Properties["connection_string"].ToString();
            using (SqlConnection baglanti = new SqlConnection(connection_string))
            using (SqlCommand cmd = parametreli(query, baglanti, degerler))
            {
                baglanti.Open();
                object deger = cmd.ExecuteScalar();
                // ExecuteScalar gives null when no row comes back, and a NULL column arrives as
                // DBNull, whose text is also empty, so both cases return "".
                return deger == null ? "" : deger.ToString();
            }
        }

        private static SqlCommand parametreli(string query, SqlConnection baglanti, object[] degerler)
        {
            SqlCommand cmd = new SqlCommand(query, baglanti);
            for (int i = 0; i < degerler.Length; i++)
            {
                // Names follow array position, so the first value binds to @p0. A null becomes
                // DBNull so the command still carries that parameter, and AddWithValue infers the
                // SQL type from each .NET value.
                cmd.Parameters.AddWithValue("@p" + i, degerler[i] ?? System.DBNull.Value);
            }
            return cmd;
        }

        public void logging(string log)
        {
            // Appends to log.txt relative to the working directory and creates it when absent.
            // Each line is prefixed with a timestamp in dd/MM/yyyy HH:mm:ss form.
            StreamWriter streamWriter = new StreamWriter("log.txt",true);
            streamWriter.WriteLine(System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + log);
            streamWriter.Close();
        }

        public List<string> gonsonukontrol()
        {
            List<string> dizi = new List<string>();
            try
            {
                string connection_string = Application.Current.Properties["connection_string"].ToString();
                using SqlConnection baglanti = new SqlConnection(connection_string);
                baglanti.Open();

                // Only the newest work period, the one with the highest Id, is examined.
                SqlCommand    cmd        = new SqlCommand("select top 1 Id,StartDate,EndDate from WorkPeriods order by Id desc", baglanti);
                cmd.CommandType          = CommandType.Text;

                SqlDataReader reader     = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // A period is skipped when its start and end have the same text.
                    if (reader["StartDate"].ToString() != reader["EndDate"].ToString())
                    {
                        string guncelid  = reader["Id"].ToString();
                        string sistemid  = Plugins.Properties.Settings.Default.sonid;

                        // Comparing with the saved sonid reports each period only once. Saving the
                        // new id straight away means a later call for the same period returns an
                        // empty list.
                        if (guncelid != sistemid)
                        {
                            // The list holds exactly two items, start then end, each in its
                            // default string form.
                            dizi.Add(reader["StartDate"].ToString());
                            dizi.Add(reader["EndDate"].ToString());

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
                // Any failure, including a missing connection string, returns the list as built so
                // far, which is usually empty.
                return dizi;
            }
        } 

    }
}
