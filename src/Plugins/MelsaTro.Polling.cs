using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using RestSharp;
using System.Windows.Controls;
using Common;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using System.Data.SqlClient;
using System.Data;

using Newtonsoft.Json.Linq;
using System.Windows.Threading;

namespace Plugins
{
    public partial class MelsaTro : UserControl, IPlugin
    {
        /// <summary>
        /// Runs on the UI thread's dispatcher timer. Each tick advances two counters, so the token
        /// refresh and the order poll run at different rates. The order request itself runs off the
        /// UI thread, and the timer waits while it is out.
        /// </summary>
        private async void timer_Tick(object sender, EventArgs e)
        {
            count++;
            refreshcount++;
            if (refreshcount > 40000)
            {
                refreshtoken();
                refreshcount = 0;
            }
            // The order poll runs only on every sixth tick. The counter is reset inside the try,
            // so a failing poll waits another six ticks before the next attempt.
            if (count > 5)
            {
                try{
                count = 0;
                Telemetry.Flush();
                db_controls db = new db_controls();
                // This checks the debug mode value read on the previous poll, because debugm is
                // refreshed only after this check.
                if (debugm== "Logging")
                { db.logging("Control"); }
                debugmode.Dispatcher.Invoke(new Action(() =>
                {
                    debugm = debugmode.Text;
                }));
                samba_entity.Dispatcher.Invoke(new Action(() =>
                {
                    sentity = samba_entity.Text;
                }));
                    
                timer.IsEnabled = false;
                string cevap = await System.Threading.Tasks.Task.Run(() => _restaclient.GetPendingOrdersSync(_sessionToken));
                timer.IsEnabled = true;
                if(cevap!=null) { 
                responsejson = JObject.Parse(cevap);
                              foreach (var x in responsejson.Orders)
                {
                        try
                        {
                        string address = "";
                        string phone = "";
                              // Orders without CustomerAddress make the indexer throw. In that
                              // case the address stays empty and the phone falls back to
                              // Customer.Mobile.
                              try
                              {
                                  phone = x["CustomerAddress"]["Phone"];
                                  address = x["CustomerAddress"]["Street1"] + " " + x["CustomerAddress"]["Street2"] + " " + x["CustomerAddress"]["Street3"] + " / " + x["CustomerAddress"]["CityTownName"] + " / " + phone;
                              }
                              catch
                              {
                                  phone = x["Customer"]["Mobile"];
                              }
                                 var products = x["Items"];
                                  string productList = "Products:\n";
                                  foreach (var p in products)
                                  {
                                      productList += p["Quantity"].ToString() + " X " + p["Name"].ToString() + " \n ";
                                  }

                                var customer_name = x["Customer"]["FullName"].ToString();
                                var total = x["Total"].ToString();
                                var d = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                                var ID = x["ID"].ToString();
                                // The order is saved with the local time, in ISO-like format, and
                                // the waiting status text before it is shown.
                                db.orderekle(ID, total, customer_name, phone, d, waiting_text);





              // The grid is reloaded once per order, newest id first, so that each pop-up matches
              // a grid that already shows its row.
              string connectionString = Application.Current.Properties["connection_string"].ToString();
              SqlConnection conn = new SqlConnection(connectionString);
              string query = "select * from in_melsatro_orders order by id desc";
              SqlCommand cmd = new SqlCommand(query, conn);
              SqlDataAdapter adapt = new SqlDataAdapter(cmd);
              DataTable dt = new DataTable("in_melsatro_orders");
              adapt.Fill(dt);
              order_grid.ItemsSource = dt.DefaultView;

                        // The timer is stopped as soon as an order is shown; accepting or
                        // rejecting it in the onay window starts polling again.
                        timer.IsEnabled = false;
                        onay window = new onay();
                window.Topmost = true;
                        window.siparisno.Content = ID;
                        window.musteri_adi.Content = customer_text + customer_name;
                        window.musteri_adres.Text = address_text+address;
                        window.musteri_urunler.Text = productList;
                        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        window.Show();
                        }
                        catch (Exception ex)
                        {
                            // An order that cannot be read or stored is left out, and the orders
                            // after it are still shown.
                            if (debugm == "Logging") db.logging(ex.Message);
                        }
                    }
                }
                }
                catch(Exception ex)
                {
                    // Any other failure, whether from a parse, the network or the database, stops
                    // this timer, resets the stored timer flag and restarts it through timer_calistir.
                    if (debugm == "Logging") new db_controls().logging(ex.Message);
                    timer.Stop();
                    Application.Current.Properties["resta_timer"] = "0";
                    timer_calistir();
                }
            }

        }
    }
}
