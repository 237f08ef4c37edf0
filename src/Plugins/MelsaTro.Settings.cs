/*
 * Settings and order handling for the MelsaTro plugin control, sharing state with the rest of the
 * partial class through fields such as access_token, terminal_id, _restaclient and the flags
 * samba_baglanti, gloria_app and eslesme. At startup and after each save, sonkontrol copies the
 * stored settings into the controls and the "mesaj_sunucu" application property. It then gets a
 * bearer token from the message server's /Token endpoint, registers the terminal with a GraphQL
 * mutation and logs in the order client, and starts the polling timer only once all three flags
 * are set. The customer check and customer creation methods post GraphQL text to "mesaj_sunucu" +
 * "/api/graphql" with that token. Opening the settings tab refills the choice lists from the SQL
 * database named by "connection_string" and reselects the saved values. Rejecting an order updates
 * the local table, notifies the order API, and reloads the order grid.
 */
using System;
using Common;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Windows;
using System.IO;
using System.Net;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Magnet.Api.Admin.DTO;
using RestSharp;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using magnetapi = Magnet.Api;
using plugins;
using System.Collections.Specialized;
using Plugins.Properties;
using System.Text;
using Newtonsoft.Json;
using Microsoft.ApplicationInsights;
using System.Net.NetworkInformation;

namespace Plugins
{
    public partial class MelsaTro : UserControl, IPlugin
    {
        /// <summary>
        /// Rejects order siparis in three steps: db_controls marks the local row with
        /// rejected_text, RejectOrder sends the rejection to the order API, and then the whole
        /// in_melsatro_orders table is reread and bound to order_grid. If the database update or
        /// the API call throws, the later steps do not run and the exception reaches the caller.
        /// </summary>
        public void iptalyap(string siparis)
        {
            System.Console.WriteLine("İşlem Yap");
            onay window = new onay();
            window.confirm_button.IsEnabled = false;
            window.void_button.IsEnabled = false;
            db_controls dbcontrols = new db_controls();
            dbcontrols.orderguncelle(siparis, rejected_text);
            // Convert.ToInt32 throws FormatException for a non-numeric siparis, after the local
            // update on the line above has already run; the reply goes to HandleOrderResponse.
            _restaclient.RejectOrder(_sessionToken, Convert.ToInt32(siparis), "Rejected", HandleOrderResponse);
            string ConnStr = Application.Current.Properties["connection_string"].ToString();
            SqlConnection conn = new SqlConnection(ConnStr);
            string cmdText = "select * from in_melsatro_orders order by id desc";
            SqlCommand cmd = new SqlCommand(cmdText, conn);
            // SqlDataAdapter.Fill opens the closed connection itself for the query and closes it
            // again afterwards, so no explicit Open is needed here.
            SqlDataAdapter adapt = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable("in_melsatro_orders");
            adapt.Fill(dt);
            window.Topmost = false;
            window.confirm_button.IsEnabled = true;
            window.void_button.IsEnabled = true;
            window.Close();
            // The timer state is reset to the string "0" before timer_calistir runs again, so the
            // restart begins from a cleared value.
            Application.Current.Properties["resta_timer"]="0";
            timer_calistir();
            // Rows come back ordered by id descending, so the newest order appears at the top of
            // the grid.
            order_grid.ItemsSource = dt.DefaultView;
        }

        private static void HandleGetPendingOrdersResponse(IRestResponse<OrderListResponse> response)
        {
        }

        /// <summary>
        /// Completion callback that iptalyap passes to RejectOrder; the response is accepted
        /// without its status being read.
        /// </summary>
        private static void HandleOrderResponse(IRestResponse<BaseResponse> response)
        {
        }

        /// <summary>
        /// Turns a value into a quoted, escaped string literal for pasting into GraphQL query text.
        /// For example, a value of ab"c becomes "ab\"c", and null is first replaced by an empty
        /// string, so it becomes "". Every user-supplied value in the queries below passes through
        /// here.
        /// </summary>
        internal static string ToGraphqlString(string value)
        {
            return JsonConvert.ToString(value ?? "");
        }

        /// <summary>
        /// Serializes value with unquoted property names and cuts off the first and last
        /// characters, which for an object are the outer braces. For example, an object with A = 1
        /// and B = "x" gives {A:1,B:"x"}, which then becomes A:1,B:"x". The JSON output must be at
        /// least two characters long, otherwise Substring throws.
        /// </summary>
        private static string SerializeWithoutQuote(object value)
        {
            JsonSerializer js = JsonSerializer.Create(null);
            var stringWriter = new StringWriter();
            using (var jsonWriter = new JsonTextWriter(stringWriter) { QuoteName = false })
            {
                js.Serialize(jsonWriter, value);
                string result = stringWriter.ToString();
                // For a plain string value this step removes its quotes instead of braces; "abc"
                // becomes abc.
                result = result.Substring(1, result.Length - 2);
                return result;
            }
        }

        /// <summary>
        /// Asks the GraphQL server whether an entity of the selected entity type already exists
        /// under the name built from customerfull and phone. Any exception returns false, so a
        /// network, parse or missing-field failure looks the same as a customer who does not exist:
        /// a null phone, an unreachable server, or a reply without data.
        /// </summary>
        private bool musterivarmi(string customerfull, string phone)
        {
            try
            {
                // The name is built the same way as in musteriac, so the check matches the names
                // created there; for example, "Test Customer" with "+441234" becomes "Test
                // Customer-441234".
                var no_plus = phone.Replace("+", "");
                var musteri = customerfull + "-" + no_plus;

                WebClient wc = new WebClient();
                wc.Encoding = System.Text.Encoding.UTF8;

                var query = new Dictionary<string, string>
                {
                    { "query", "query {isEntityExists(type:" + ToGraphqlString(samba_entity.Text) + ",name:" + ToGraphqlString(musteri) + ")}" }
                };

                wc.Headers.Add("Authorization", "Bearer " + access_token);
                wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                // UploadString blocks until the server replies; the raw JSON reply is kept for
                // parsing after the cache reset below.
                var result = wc.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString() + "/api/graphql", JsonConvert.SerializeObject(query));

                //cache update
                WebClient wcCache = new WebClient();

                var queryCache = new Dictionary<string, string>
                {
                    { "query", "mutation {postResetCacheMessage{id}}" }
                };

                wcCache.Headers.Add("Authorization", "Bearer " + access_token);
                wcCache.Headers[HttpRequestHeader.ContentType] = "application/json";
                // The cache reset is posted before the first reply is parsed, and it is sent
                // whatever that reply says; if this call throws, the method returns false even
                // when the lookup itself succeeded.
                wcCache.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString() + "/api/graphql", JsonConvert.SerializeObject(queryCache));
                //cache updated

                var api_result = Newtonsoft.Json.Linq.JObject.Parse(result);
                var data = api_result["data"];

                // If "data" or the field is missing, or the field is JSON null, the cast throws
                // and the catch turns it into false.
                return (bool)data["isEntityExists"];
            }
            catch
            {
                return (false);
            };
		}

        /// <summary>
        /// Creates a customer entity named customerfull + "-" + phone without plus signs, storing
        /// the full name, address, email and phone as custom data. There is no try/catch, so
        /// network or server errors go to the caller, and the server's reply is not read.
        /// </summary>
        private void musteriac(string customerfull, string phone, string address, string email)
        {
            var no_plus = phone.Replace("+", "");

            var musteri = customerfull + "-" + no_plus;

            var mutation = "";

            // Only the exact value "Türkçe" selects the first set of custom-data field names; any
            // other language setting, including an empty one, uses FullName, Address, Email and
            // Phone.
            if (Settings.Default.dil.ToString() == "Türkçe")
            {
            mutation = "mutation m{addEntity(entity:{entityType:" + ToGraphqlString(samba_entity.Text) + ",name: " + ToGraphqlString(musteri) + ",customData:[";
            mutation = mutation + "{ name: \"Ad\",value: " + ToGraphqlString(customerfull) + "},";

            mutation = mutation + "{ name: \"Adres\" ,value: " + ToGraphqlString(address) + "},";
            mutation = mutation + "{ name: \"Email\",value: " + ToGraphqlString(email) + "},";

            // Closes the customData array and the entity argument, and asks only for the created
            // entity's name back.
            mutation = mutation + "{ name: \"Telefon\",value: " + ToGraphqlString(no_plus) + "}]}) { name} }";
            }
            else
            {
            mutation = "mutation m{addEntity(entity:{entityType:" + ToGraphqlString(samba_entity.Text) + ",name: " + ToGraphqlString(musteri) + ",customData:[";
            mutation = mutation + "{ name: \"FullName\",value: " + ToGraphqlString(customerfull) + "},";

            mutation = mutation + "{ name: \"Address\" ,value: " + ToGraphqlString(address) + "},";
            mutation = mutation + "{ name: \"Email\",value: " + ToGraphqlString(email) + "},";

            mutation = mutation + "{ name: \"Phone\",value: " + ToGraphqlString(no_plus) + "}]}) { name} }";
            }

            WebClient wc = new WebClient();
            wc.Encoding = System.Text.Encoding.UTF8;

            var query = new Dictionary<string, string>
                {
                    { "query", mutation }
                };

            wc.Headers.Add("Authorization", "Bearer " + access_token);
            wc.Headers[HttpRequestHeader.ContentType] = "application/json";
            wc.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString() + "/api/graphql", JsonConvert.SerializeObject(query));
        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so selection changes in the ComboBoxes
        /// inside the tabs also arrive here. The e.Source check limits the work to real tab
        /// switches, and only to switches where the settings tab became selected. Each such switch
        /// reloads every list from the database and reselects the saved values.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl && setting_tab.IsSelected)
            {
                try
                {
                    //combloarı doldur
                    samba_user.Items.Clear();
                    samba_app.Items.Clear();
                    samba_department.Items.Clear();
                    samba_entity.Items.Clear();
                    samba_terminal.Items.Clear();
                    samba_ticket.Items.Clear();
                    samba_point.Items.Clear();
                    samba_discount.Items.Clear();

                    // Each item is a KeyValuePair whose Key and Value are both the Name column, so
                    // the display text and SelectedValue are the same string that is saved.
                    samba_user.DisplayMemberPath = "Key";
                    samba_user.SelectedValuePath = "Value";

                    samba_app.DisplayMemberPath = "Key";
                    samba_app.SelectedValuePath = "Value";

                    samba_department.DisplayMemberPath = "Key";
                    samba_department.SelectedValuePath = "Value";

                    samba_entity.DisplayMemberPath = "Key";
                    samba_entity.SelectedValuePath = "Value";

                    samba_terminal.DisplayMemberPath = "Key";
                    samba_terminal.SelectedValuePath = "Value";

                    samba_ticket.DisplayMemberPath = "Key";
                    samba_ticket.SelectedValuePath = "Value";

                    samba_point.DisplayMemberPath = "Key";
                    samba_point.SelectedValuePath = "Value";

                    samba_discount.DisplayMemberPath = "Key";
                    samba_discount.SelectedValuePath = "Value";

                    dilsecimi.DisplayMemberPath = "Key";
                    dilsecimi.SelectedValuePath = "Value";

                    string ConnStr = Application.Current.Properties["connection_string"].ToString();
                    // Disposed when the try block is left, also on an exception.
                    using SqlConnection conn = new SqlConnection(ConnStr);
                    conn.Open();

                    SqlCommand cmd = new SqlCommand("select Name from Users", conn);
                    // Each reader is closed before the next ExecuteReader, because a SqlConnection
                    // without multiple active result sets allows only one open reader at a time.
                    SqlDataReader reader = cmd.ExecuteReader();
                    // An empty table simply leaves its ComboBox with no items.
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            samba_user.Items.Add(new KeyValuePair<string,string>(reader["Name"].ToString(),reader["Name"].ToString()));
                        }
                    }
                    reader.Close();

                    cmd = new SqlCommand("select Name from GraphqlClients", conn);
                    reader = cmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            samba_app.Items.Add(new KeyValuePair<string, string>(reader["Name"].ToString(), reader["Name"].ToString()));
                        }
                    }
                    reader.Close();

                    cmd = new SqlCommand("select Name from EntityTypes", conn);
                    reader = cmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            samba_entity.Items.Add(new KeyValuePair<string, string>(reader["Name"].ToString(), reader["Name"].ToString()));
                        }
                    }
                    reader.Close();

                    cmd = new SqlCommand("select Name from Terminals", conn);
                    reader = cmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            samba_terminal.Items.Add(new KeyValuePair<string, string>(reader["Name"].ToString(), reader["Name"].ToString()));
                        }
                    }
                    reader.Close();

                    cmd = new SqlCommand("select Name from Departments", conn);
                    reader = cmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            samba_department.Items.Add(new KeyValuePair<string, string>(reader["Name"].ToString(), reader["Name"].ToString()));
                        }
                    }
                    reader.Close();

                    cmd = new SqlCommand("select Name from TicketTypes", conn);
                    reader = cmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            samba_ticket.Items.Add(new KeyValuePair<string, string>(reader["Name"].ToString(), reader["Name"].ToString()));
                        }
                    }
                    reader.Close();

                    cmd = new SqlCommand("select Name from CalculationTypes", conn);
                    reader = cmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // The same CalculationTypes names feed both the point and the discount
                            // lists, so both offer identical choices.
                            samba_point.Items.Add(new KeyValuePair<string, string>(reader["Name"].ToString(), reader["Name"].ToString()));
                            samba_discount.Items.Add(new KeyValuePair<string, string>(reader["Name"].ToString(), reader["Name"].ToString()));
                        }
                    }
                    reader.Close();
                    conn.Close();
                }
                catch (Exception ex)
                {
                    // A database failure shows the message but does not stop the steps below;
                    // lists filled before the failure keep their items.
                    MessageBox.Show(ex.Message.ToString());
                }

                // The language list is fixed rather than read from the database. Index 0 (English)
                // is the default, and it is replaced by the saved value when one exists.
                dilsecimi.Items.Clear();
                dilsecimi.Items.Add(new KeyValuePair<string, string>("English", "English"));
                dilsecimi.Items.Add(new KeyValuePair<string, string>("Türkçe", "Türkçe"));
                dilsecimi.SelectedIndex = 0;
                if (Settings.Default.dil.ToString() != "")
                    dilsecimi.SelectedValue = Settings.Default.dil.ToString();

                // These items are plain strings with no SelectedValuePath, so SelectedValue is
                // compared with the strings themselves.
                debugmode.Items.Clear();
                debugmode.Items.Add("No Logging");
                debugmode.Items.Add("Logging");
                debugmode.SelectedIndex = 0;
                if (Settings.Default.debugmode.ToString() != "")
                    debugmode.SelectedValue = Settings.Default.debugmode.ToString();

                // Saved selections are applied only after the lists are filled, because
                // SelectedValue can match only items that already exist.
                if (Settings.Default.kullanici.ToString() != "")
                    samba_user.SelectedValue = Settings.Default.kullanici.ToString();
                samba_ms.Text = Settings.Default.mesaj_sunucu.ToString();
                samba_password.Text = Settings.Default.sifre.ToString();
                if (Settings.Default.app.ToString() != "")
                    samba_app.SelectedValue = Settings.Default.app.ToString();
                if (Settings.Default.terminal.ToString() != "")
                    samba_terminal.SelectedValue = Settings.Default.terminal.ToString();
                if (Settings.Default.departman.ToString() != "")
                    samba_department.SelectedValue = Settings.Default.departman.ToString();
                if (Settings.Default.varlik.ToString() != "")
                    samba_entity.SelectedValue = Settings.Default.varlik.ToString();
                if (Settings.Default.adisyon.ToString() != "")
                    samba_ticket.SelectedValue = Settings.Default.adisyon.ToString();
                if (Settings.Default.point.ToString() != "")
                    samba_point.SelectedValue = Settings.Default.point.ToString();
                if (Settings.Default.discount.ToString() != "")
                    samba_discount.SelectedValue = Settings.Default.discount.ToString();
         
                // eslesme becomes 1 when a previous menu fetch was recorded, and the button label
                // shows that stored value followed by a closing parenthesis.
                if (Settings.Default.fetch_son.ToString() != "")
                {
                    eslesme = 1;
                    fetch_button.Content = fetch_menu_text + Settings.Default.fetch_son.ToString()+")";
                }
                else
                {
                    eslesme = 0;
                    fetch_button.Content = fetch_menu_text + never_text;
                }

            }
        }
        /// <summary>
        /// Copies the Width and Height properties, not the rendered sizes, so an unset (NaN) size
        /// on tasiyici is passed on to temel as automatic sizing.
        /// </summary>
        private void tasiyici_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            temel.Width = tasiyici.Width;
            temel.Height = tasiyici.Height;
        }

        /// <summary>
        /// The button is disabled and relabeled to block repeat requests while the menu export is
        /// pending; nothing in this method enables it again.
        /// </summary>
        private void fetch_button_Click(object sender, RoutedEventArgs e)
        {
            fetch_button.IsEnabled = false;
            fetch_button.Content = please_wait_text;
            _restaclient.MenuExport(_sessionToken, HandleGetMenuResponse);
        }

        /// <summary>
        /// Repeats the token request and terminal registration from sonkontrol without reloading
        /// settings. The token URL comes from the samba_ms text box, while the GraphQL URL comes
        /// from the "mesaj_sunucu" application property.
        /// </summary>
        private void refreshtoken()
        {
            try
            {
                var url = samba_ms.Text + "/Token";

                NameValueCollection body = new NameValueCollection();
                // Form-encoded password grant built from the current text of the settings
                // controls, with an empty client secret.
                body.Add("grant_type", "password");
                body.Add("username", samba_user.Text);
                body.Add("password", samba_password.Text);
                body.Add("client_id", samba_app.Text);
                body.Add("client_secret", "");


                WebClient wc = new WebClient();
                byte[] wcr = wc.UploadValues(url, body);
                // The reply bytes are decoded as ASCII before JSON parsing.
                string result = Encoding.ASCII.GetString(wcr);
                var api_result = Newtonsoft.Json.Linq.JObject.Parse(result);

                // GetValue returns null when the reply has no access_token, and the ToString call
                // then throws into the catch below.
                access_token = api_result.GetValue("access_token").ToString();


                // Only a non-empty token marks the connection as up and turns the group border
                // green.
                if (access_token != "")
                {
                    samba_baglanti = 1;
                    samba_setting_group.BorderBrush = Brushes.Green;


                    //register user
                    WebClient wcr_user = new WebClient();
                    wcr_user.Encoding = System.Text.Encoding.UTF8;

                    var query = new Dictionary<string, string>
                    {
                        { "query", "mutation {registerTerminal(user:" + ToGraphqlString(samba_user.Text) + ",ticketType:" + ToGraphqlString(samba_ticket.Text) + ",terminal:" + ToGraphqlString(samba_terminal.Text) + ",department:" + ToGraphqlString(samba_department.Text) + ")}" }
                    };

                    wcr_user.Headers.Add("Authorization", "Bearer " + access_token);
                    wcr_user.Headers[HttpRequestHeader.ContentType] = "application/json";
                    var result_user = wcr_user.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString() + "/api/graphql", JsonConvert.SerializeObject(query));

                    var api_result_user = Newtonsoft.Json.Linq.JObject.Parse(result_user);

                    var data = api_result_user["data"];

                    // If the reply has no data or no registerTerminal field, this throws, and the
                    // catch sets samba_baglanti back to 0 even though a token was obtained.
                    terminal_id = data["registerTerminal"].ToString();

                }
                else
                {
                    samba_setting_group.BorderBrush = Brushes.Red;
                }

                // Reached only when nothing above threw, including the empty-token case.
                Telemetry.TrackEvent("Token Refresh");
            }
            catch
            {
                samba_setting_group.BorderBrush = Brushes.Red;
                samba_baglanti = 0;
            }
        }

        /// <summary>
        /// Loads all saved settings into the controls, then derives three 0/1 flags. samba_baglanti
        /// is 1 when a token was obtained, gloria_app is 1 when an order user name is set, and
        /// eslesme is 1 when a menu fetch was recorded. The flags decide whether the timer starts
        /// and whether the fetch button is enabled.
        /// </summary>
        private void sonkontrol()
        {

            // Must precede the GraphQL registration below, which reads this application property
            // for its URL.
            Application.Current.Properties["mesaj_sunucu"] = Settings.Default.mesaj_sunucu.ToString();
            samba_ms.Text = Settings.Default.mesaj_sunucu.ToString();
            samba_user.Text = Settings.Default.kullanici.ToString();
            samba_password.Text = Settings.Default.sifre.ToString();
            samba_app.Text = Settings.Default.app.ToString();
            samba_terminal.Text = Settings.Default.terminal.ToString();
            samba_department.Text = Settings.Default.departman.ToString();
            samba_entity.Text = Settings.Default.varlik.ToString();
            samba_ticket.Text = Settings.Default.adisyon.ToString();
            resta_user.Text = Settings.Default.resta_user.ToString();
            resta_password.Text = Settings.Default.resta_password.ToString();
            samba_point.Text = Settings.Default.point.ToString();
            samba_discount.Text = Settings.Default.discount.ToString();

            debugmode.Text = Settings.Default.debugmode.ToString();
            dilsecimi.Text = Settings.Default.dil.ToString();

            if (Settings.Default.fetch_son.ToString() != "")
            {
                eslesme = 1;
                fetch_button.Content = fetch_menu_text + Settings.Default.fetch_son.ToString()+")";
            }
            else
            {
                eslesme = 0;
                fetch_button.Content = fetch_menu_text + never_text;
            }

            try
            {
                var url = samba_ms.Text + "/Token";

                NameValueCollection body = new NameValueCollection();
                body.Add("grant_type", "password");
                body.Add("username", samba_user.Text);
                body.Add("password", samba_password.Text);
                body.Add("client_id", samba_app.Text);
                body.Add("client_secret", "");


                WebClient wc = new WebClient();
                byte[] wcr = wc.UploadValues(url, body);
                string result = Encoding.ASCII.GetString(wcr);
                var api_result = Newtonsoft.Json.Linq.JObject.Parse(result);

                access_token = api_result.GetValue("access_token").ToString();


                if (access_token != "")
                {
                    samba_baglanti = 1;
                    samba_setting_group.BorderBrush = Brushes.Green;


                    WebClient wcr_user = new WebClient();
                    wcr_user.Encoding = System.Text.Encoding.UTF8;

                    var query = new Dictionary<string, string>
                    {
                        { "query", "mutation {registerTerminal(user:" + ToGraphqlString(samba_user.Text) + ",ticketType:" + ToGraphqlString(samba_ticket.Text) + ",terminal:" + ToGraphqlString(samba_terminal.Text) + ",department:" + ToGraphqlString(samba_department.Text) + ")}" }
                    };

                    wcr_user.Headers.Add("Authorization", "Bearer " + access_token);
                    wcr_user.Headers[HttpRequestHeader.ContentType] = "application/json";
                    var result_user = wcr_user.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString() + "/api/graphql", JsonConvert.SerializeObject(query));

                    var api_result_user = Newtonsoft.Json.Linq.JObject.Parse(result_user);

                    var data = api_result_user["data"];

                    terminal_id = data["registerTerminal"].ToString();
                }
                else
                {
                    samba_setting_group.BorderBrush = Brushes.Red;
                }
            }
            catch { samba_setting_group.BorderBrush = Brushes.Red; samba_baglanti = 0; }

            // gloria_app becomes 1 as soon as Login is issued, so it reflects a configured user
            // name, not the outcome reported to HandleLoginResponse.
            if (resta_user.Text != "")
            {
                // A new order client replaces any earlier one on every run, including after each
                // save.
                _restaclient = new restaclient();
                _restaclient.Login(resta_user.Text,resta_password.Text, ApiClient.Windows, 1, HandleLoginResponse);

                order_setting_group.BorderBrush = Brushes.Green;
                gloria_app = 1;
            }
            else
            {
                order_setting_group.BorderBrush = Brushes.Red;
                gloria_app = 0;
            }


            db_controls dbcontrols = new db_controls();
            dbcontrols.dbuygunmu();

            // A sum above 2 needs all three flags at 1. For example, connected with an order user
            // but never fetched gives 1+1+0 = 2, so no timer starts.
            if (samba_baglanti + gloria_app + eslesme > 2)
                timer_calistir();

            // Fetching the menu needs both the message-server connection and the order client;
            // eslesme plays no part here.
            if (samba_baglanti + gloria_app > 1)
            {
                fetch_button.IsEnabled = true;
            }
            else
            {
                fetch_button.IsEnabled = false;
            }
        }

        private void tasiyici_Initialized(object sender, EventArgs e)
        {
            // Runs the full settings load and connection check once, when the hosting element is
            // initialized.
            sonkontrol();
        }

        /// <summary>
        /// Writes every settings control back to Settings.Default and persists it with Save. It
        /// then calls sonkontrol, which reads those same values back, reconnects with them and may
        /// start the timer. The assignments must come before that call, or sonkontrol would
        /// reconnect with the old values.
        /// </summary>
        private void kaydet_button_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.mesaj_sunucu = samba_ms.Text;
            Settings.Default.kullanici = samba_user.Text;
            Settings.Default.sifre = samba_password.Text;
            Settings.Default.app = samba_app.Text;
            Settings.Default.terminal = samba_terminal.Text;
            Settings.Default.departman = samba_department.Text;
            Settings.Default.varlik = samba_entity.Text;
            Settings.Default.adisyon = samba_ticket.Text;
            // Text is used for these ComboBoxes, so the saved value is the displayed string that
            // the tab handler later matches through SelectedValue.
            Settings.Default.debugmode = debugmode.Text;
            Settings.Default.dil = dilsecimi.Text;

            Settings.Default.point = samba_point.Text;
            Settings.Default.discount = samba_discount.Text;

            Settings.Default.resta_user = resta_user.Text;
            Settings.Default.resta_password = resta_password.Text;

            Settings.Default.Save();

            sonkontrol();

            MessageBox.Show(settings_saved_text);

        }

    }
}
