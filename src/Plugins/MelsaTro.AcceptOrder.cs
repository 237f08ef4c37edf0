/*
 * Replays one incoming order onto a terminal ticket by posting a fixed chain of GraphQL mutations
 * to the server URL in Application.Current.Properties["mesaj_sunucu"], then records the acceptance
 * locally and remotely. The order id selects an entry from responsejson.Orders. The mutations run
 * in this order: create the ticket, add point and discount calculations, add each item and set its
 * price and tags, set the note, states and tags, change the entity, and close the ticket. Every
 * mutation targets the same terminal_id and sends the bearer access_token. After that the order
 * grid is reloaded from SQL and the polling timer is restarted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common;
using System.Net;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using System.Data;
using System.Data.SqlClient;
using RestSharp;
using System.Timers;
using System.Collections.Generic;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace Plugins {
	public partial class MelsaTro : UserControl, IPlugin {
		
		/// <summary>
		/// Matches orders by comparing each ID's string form with siparis. If nothing matches,
		/// nothing happens. Every matching entry is processed in full. Any exception inside the
		/// processing shows its message and still closes the window and restarts the timer.
		/// </summary>
		public void islemyap(string siparis){

			foreach (var order in responsejson.Orders) {
				if (order["ID"].ToString() == siparis) {
        			// Both window buttons stay disabled while the mutations run. They are
        			// re-enabled just before Close on both the success path and the error path.
        			onay window = new onay();
        			try {
        				window.confirm_button.IsEnabled = false;
						window.void_button.IsEnabled = false;

						db_controls db = new db_controls();

						string entity="";
        				
						Telemetry.TrackEvent("New Order");

        				string ad = order["Customer"]["FullName"];

						string adres = "";
						string adrestelefon = "";
						string not = "";

						// The order fields are dynamic, so a missing CustomerAddress or field
						// throws here. The catch then takes the phone from Customer.Mobile.
						// Whatever was assigned before the throw is kept, and adres stays empty
						// unless the Join was reached.
						try {
							adrestelefon = order["CustomerAddress"]["Phone"];

							// get customer address
							var customeradresilce = order["CustomerAddress"]["CityTownName"];
							var customeradresmahalle = order["CustomerAddress"]["Street1"];
							var customeradressokak = order["CustomerAddress"]["Street2"];
							var customeradrestarif = order["CustomerAddress"]["Street3"];
							not = order["CustomerAddress"]["Directions"];
							var customeradresbolge = order["CustomerAddress"]["DistrictName"];
							var customeradresil = order["CustomerAddress"]["StateProvinceName"];

							// The six parts are joined with single spaces, and a null part becomes
							// an empty string. For example, a null Street3 leaves two spaces
							// between Street2 and DistrictName.
							adres = string.Join(" ", customeradresmahalle, customeradressokak, customeradrestarif, customeradresbolge, customeradresilce, customeradresil);
						}catch {
							// get customer phone
							adrestelefon = order["Customer"]["Mobile"];
						}
						 
						// get Note
						var customernote = order["Note"];

						// get PaymentType
						var payment_type = order["PaymentMethod"]["Name"];

        				var siparistipi = order["DeliveryType"];
        				// The preset value makes any DeliveryType other than "1" or "2" count as
        				// delivery.
        				string siparistipiadi = delivery_text;

        				if (siparistipi == "1") {
        					siparistipiadi = delivery_text;
        				}else if (siparistipi == "2") {
        					siparistipiadi = pickup_text;
        				};

        				string puan = order["UsedPoints"].ToString();
        				string indirim = order["Discount"].ToString();
        				
        				// Comma separators become dots so the invariant parse accepts them. For
        				// example, "12,50" becomes "12.50", which parses to 12.50m and prints back
        				// as "12.50". The amount is written unquoted into the GraphQL text.
        				puan = puan.Replace(",", ".");
        				indirim = indirim.Replace(",", ".");

        				puan = Convert.ToDecimal(puan, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
        				indirim = Convert.ToDecimal(indirim, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);

        				string telefon = adrestelefon.ToString();

						// If musterivarmi reports no existing customer, one is created first. Both
						// branches then build the same entity name: the name, a dash, and the
						// phone without '+'. For example, "A B" with "+90555" gives "A B-90555".
						if (!musterivarmi(ad, telefon)) {
							musteriac(ad, telefon, adres, "");

							string tel3 = telefon.Replace ("+", "");
        					entity = ad + "-" + tel3;

						} else {

							string tel2 = telefon.Replace("+","");
							entity = ad + "-" + tel2;
						}

						// Each mutation uses a new WebClient with UTF-8 encoding and a JSON body
						// of the form {"query": "..."}.
						WebClient posto = new WebClient();
						posto.Encoding = System.Text.Encoding.UTF8;

						var values1 = new Dictionary<string, string> {
   							{ "query", "mutation {createTerminalTicket(terminalId:\"" + terminal_id + "\"){id}}" }
						};

						// This block and the item and ticket blocks log when debugm is "Logging".
						// The point and discount blocks check debugmode.Text instead.
						if(debugm == "Logging") db.logging("mutation {createTerminalTicket(terminalId:\"" + terminal_id + "\"){id}}");

						posto.Headers.Add("Authorization", "Bearer " + access_token);
						posto.Headers[HttpRequestHeader.ContentType] = "application/json";

						// This response is not read. Later mutations address the ticket only
						// through terminal_id, so this call must come before all of them.
						posto.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString()+"/api/graphql", Newtonsoft.Json.JsonConvert.SerializeObject(values1));

						var toast = new Plugin.tpop
						(we_record_text + " \r\n \r\n" + from_text + ad, "")
						{
							Background = System.Windows.Media.Brushes.Azure,
							BorderBrush = System.Windows.Media.Brushes.DarkGray,
							FontColor = System.Windows.Media.Brushes.Black
						};

						toast.Show();

						// Points are added as a calculation named by samba_point.Text, with puan
						// as its amount.
						if (puan.ToString() != "0") {

							WebClient wpost = new WebClient();
							wpost.Encoding = System.Text.Encoding.UTF8;

							var valuess = new Dictionary<string, string>();
    						valuess.Add("query", "mutation m {addCalculationToTerminalTicket(terminalId:\""+terminal_id+"\",calculationName:\""+samba_point.Text+"\",amount:"+puan+"){id}}");

							if(debugmode.Text == "Logging") db.logging("mutation m {addCalculationToTerminalTicket(terminalId:\"" + terminal_id + "\",calculationName:\""+samba_point.Text+"\",amount:" + puan + "){id}}");

							wpost.Headers.Add("Authorization", "Bearer " + access_token);
							wpost.Headers[HttpRequestHeader.ContentType] = "application/json";

							wpost.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString()+"/api/graphql", Newtonsoft.Json.JsonConvert.SerializeObject(valuess));
						}

						// The discount is added the same way, under the name in
						// samba_discount.Text.
						if (indirim.ToString() != "0") {

							WebClient wpost2 = new WebClient();
							wpost2.Encoding = System.Text.Encoding.UTF8;

							var valuess2 = new Dictionary<string, string>();
    						valuess2.Add("query", "mutation m {addCalculationToTerminalTicket(terminalId:\""+terminal_id+"\",calculationName:\""+samba_discount.Text+"\",amount:"+indirim+"){id}}");

							if(debugmode.Text == "Logging") db.logging("mutation m {addCalculationToTerminalTicket(terminalId:\"" + terminal_id + "\",calculationName:\""+samba_discount.Text+"\",amount:" + indirim + "){id}}");

							wpost2.Headers.Add("Authorization", "Bearer " + access_token);
							wpost2.Headers[HttpRequestHeader.ContentType] = "application/json";

							wpost2.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString()+"/api/graphql", Newtonsoft.Json.JsonConvert.SerializeObject(valuess2));
						}

						// i counts items in loop order. It indexes the orders list that each
						// addOrderToTerminalTicket response returns, to pick the uid of the order
						// just added.
						int i = 0;

        				foreach (var item in order.Items)
        				{
							// items
							string pisinyaurunid = item.ProductID.ToString();
        					string pisinyaporsiyonid = item.ProductSizeID.ToString();

        					// Convert.ToInt32 throws on a non-numeric ProductID. An empty lookup
        					// result falls back to the item's own Name.
        					string fisyaziadi = db.sambaurunbul(Convert.ToInt32(pisinyaurunid));

        					if (fisyaziadi == "")
        					{
        						fisyaziadi = item.Name.ToString();
        					}

        					string fisyazisi = item.Description;
        					string toplamfiyat = item.SubTotal.ToString();
        						
							toplamfiyat = toplamfiyat.Replace(",", ".");
        
        					string adet = item.Quantity.ToString();

        					adet = adet.Replace(",", ".");

        					string porsiyonadi = "Normal";

        					// The portion name falls back to "Normal" when the lookup is empty.
        					if (db.porsiyonbul(pisinyaporsiyonid) != "")
        					{
        						porsiyonadi = db.porsiyonbul(pisinyaporsiyonid);
        					}

        					// Each value of each option becomes one order-tag object with tagName
        					// "Default", the value's Name as its tag, price 0 and quantity 1.
        					dynamic array = new Newtonsoft.Json.Linq.JArray();

        					foreach (var secenek in item.Options)
							{
        						foreach (var deger in secenek.Values)
        						{
									dynamic obj = new Newtonsoft.Json.Linq.JObject();
									obj.tagName = "Default";
									obj.tag = deger.Name.ToString();
									obj.price = 0;
                            		obj.quantity = 1;
                            		array.Add(obj);
        						}
        					}
        						
        					// The result is placed inside orderTags:[...] in the update mutation
        					// below.
        					string extragelsin = SerializeWithoutQuote(array);
        					
							// add ticket orders
							//ticket
							WebClient post = new WebClient();
							post.Encoding = System.Text.Encoding.UTF8;

							var values = new Dictionary<string, string>();
    						// Product and portion names go through graphqlmetin so that quotes and
    						// backslashes cannot break the string literal. The quantity is
    						// reprinted in invariant form.
    						values.Add("query", "mutation m {addOrderToTerminalTicket(terminalId:\""+terminal_id+"\",productName:\""+graphqlmetin(fisyaziadi)+"\",quantity:"+Convert.ToDecimal(adet, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture)+",portion:\""+graphqlmetin(porsiyonadi)+"\"){orders{uid}}}");

							if(debugm == "Logging") db.logging("mutation m {addOrderToTerminalTicket(terminalId:\"" + terminal_id + "\",productName:\""+graphqlmetin(fisyaziadi)+"\",quantity:"+Convert.ToDecimal(adet, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture)+",portion:\""+graphqlmetin(porsiyonadi)+"\"){orders{uid}}}");

							post.Headers.Add("Authorization", "Bearer " + access_token);
							post.Headers[HttpRequestHeader.ContentType] = "application/json";

							var jsonStrings = post.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString()+"/api/graphql", Newtonsoft.Json.JsonConvert.SerializeObject(values));

							var cevap=Newtonsoft.Json.Linq.JObject.Parse(jsonStrings);

							dynamic results=cevap["data"];
									
							// GetValue reads the uid of the order at position i in the returned
							// list.
							string orderuid = results["addOrderToTerminalTicket"]["orders"][i].GetValue("uid");

							var birimfiyat = Convert.ToDecimal(toplamfiyat, System.Globalization.CultureInfo.InvariantCulture);

							// The unit price is SubTotal divided by Quantity. For example, 45.00 /
							// 3 gives 15.00. A zero quantity throws DivideByZeroException, which
							// the outer catch handles.
							birimfiyat = birimfiyat / Convert.ToDecimal(adet, System.Globalization.CultureInfo.InvariantCulture);

							// ToString uses the current culture here, so the comma replace turns a
							// value like "15,00" into "15.00" for the GraphQL literal.
							var birimfiyatmetni = birimfiyat.ToString().Replace(",",".");

							WebClient posta = new WebClient();
							posta.Encoding = System.Text.Encoding.UTF8;

							var values2 = new Dictionary<string, string>();
    						values2.Add("query", "mutation m {updateOrderOfTerminalTicket(terminalId:\""+terminal_id+"\",orderUid:\""+orderuid+"\",price:"+birimfiyatmetni+",orderTags:["+extragelsin+"]){uid}}");

							if(debugm == "Logging") db.logging("mutation m {updateOrderOfTerminalTicket(terminalId:\"" + terminal_id + "\",orderUid:\""+orderuid+"\",price:"+birimfiyatmetni+",orderTags:["+extragelsin+"]){uid}}");

							posta.Headers.Add("Authorization", "Bearer " + access_token);
							posta.Headers[HttpRequestHeader.ContentType] = "application/json";

							posta.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString()+"/api/graphql", Newtonsoft.Json.JsonConvert.SerializeObject(values2));

						  i = i + 1;
						}

						// The state literal sets the state named by source_text to "MelsaTro". The
						// tags record the escaped payment method name and the delivery or pickup
						// text.
						string ticketstate = "states:[{ stateName: \""+source_text+"\",state: \"MelsaTro\"}]";

						string tickettags = "tags:[{tagName: \"" + payment_type_text + "\",tag: \"" + graphqlmetin(payment_type) + "\"},{tagName: \"" + order_type_text + "\",tag: \"" + siparistipiadi + "\"}]";

						// The address directions and the order Note are joined with " - ", then
						// the whole text is escaped.
						string ticketnote = graphqlmetin(not + " - " + customernote.ToString());

						var values3 = new Dictionary<string, string>();
						if(debugm == "Logging") db.logging("mutation m {updateTerminalTicket(terminalId:\"" + terminal_id + "\",note:\"" + ticketnote + "\"," + ticketstate + "," + tickettags + ")}");

    					values3.Add("query", "mutation m {updateTerminalTicket(terminalId:\""+terminal_id+"\",note:\""+ticketnote+"\","+ticketstate+","+tickettags+")}");

						WebClient posta2 = new WebClient();
						posta2.Encoding = System.Text.Encoding.UTF8;

						posta2.Headers.Add("Authorization", "Bearer " + access_token);
						posta2.Headers[HttpRequestHeader.ContentType] = "application/json";

						posta2.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString()+"/api/graphql", Newtonsoft.Json.JsonConvert.SerializeObject(values3));

						WebClient posto2 = new WebClient();
						posto2.Encoding = System.Text.Encoding.UTF8;

						var values4 = new Dictionary<string, string>();
    					// The ticket's entity of type sentity is set to the name-and-phone string
    					// built above.
    					values4.Add("query", "mutation m {changeEntityOfTerminalTicket (terminalId:\""+terminal_id+"\",type:\""+sentity+"\",name:\""+graphqlmetin(entity)+"\"){uid}}");
					
						if(debugm == "Logging") db.logging("mutation m {changeEntityOfTerminalTicket (terminalId:\"" + terminal_id + "\",type:\""+sentity+"\",name:\"" + graphqlmetin(entity) + "\"){uid}}");

						posto2.Headers.Add("Authorization", "Bearer " + access_token);
						posto2.Headers[HttpRequestHeader.ContentType] = "application/json";

						posto2.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString()+"/api/graphql", Newtonsoft.Json.JsonConvert.SerializeObject(values4));

						WebClient posto3 = new WebClient();
						posto3.Encoding = System.Text.Encoding.UTF8;

						var values5 = new Dictionary<string, string> {
   							{ "query", "mutation m {closeTerminalTicket(terminalId:\"" + terminal_id + "\")}" }
						};

						if(debugm == "Logging") db.logging("mutation m { closeTerminalTicket(terminalId:\"" + terminal_id + "\")}");

						posto3.Headers.Add("Authorization", "Bearer " + access_token);
						posto3.Headers[HttpRequestHeader.ContentType] = "application/json";

						// Closing is the last ticket mutation, so everything added to the ticket
						// must already have been posted.
						posto3.UploadString(Application.Current.Properties["mesaj_sunucu"].ToString()+"/api/graphql", Newtonsoft.Json.JsonConvert.SerializeObject(values5));

						db.postrefresh(access_token);

						// The order is marked with accepted_text before AcceptOrder is sent
						// through the rest client. HandleOrderResponse receives that call's
						// result.
						db.orderguncelle(siparis,accepted_text);

						_restaclient.AcceptOrder(_sessionToken, Convert.ToInt32(siparis), 10, HandleOrderResponse);

						// ItemsSource is cleared before the table is refilled and bound again,
						// newest id first. Fill opens and closes the connection itself.
						order_grid.ItemsSource = null;

						string connectionString = Application.Current.Properties["connection_string"].ToString();
						SqlConnection myConnection = new SqlConnection(connectionString);
						string myInsertQuery = "select * from in_melsatro_orders order by id desc";
						SqlCommand myCommand = new SqlCommand(myInsertQuery, myConnection);
						SqlDataAdapter da = new SqlDataAdapter(myCommand);

						DataTable table = new DataTable("in_melsatro_orders");
						da.Fill(table);

						order_grid.ItemsSource = table.DefaultView;
						order_grid.Items.Refresh();

						window.Topmost = false;
						window.confirm_button.IsEnabled = true;
						window.void_button.IsEnabled = true;
						window.Close();

						// resta_timer is reset to "0" before timer_calistir runs again.
						Application.Current.Properties["resta_timer"] = "0";
						timer_calistir();

      				} catch(Exception err) {

						// Mutations posted before the failure stay on the server, because nothing
						// here undoes them.
						MessageBox.Show(err.Message);

						window.Topmost = false;
						window.confirm_button.IsEnabled = true;
						window.void_button.IsEnabled = true;
						window.Close();

						Application.Current.Properties["resta_timer"] = "0";
						timer_calistir();
					}
        		}

			}
		}

		/// <summary>
		/// JsonConvert.ToString returns a quoted JSON literal with escapes. Cutting off the first
		/// and last characters leaves only the escaped content, which is ready to go between quotes
		/// in a query. For example, He said "hi" becomes He said \"hi\". Null gives an empty
		/// string.
		/// </summary>
		private static string graphqlmetin(object deger) {
			if (deger == null) return "";
			string json = Newtonsoft.Json.JsonConvert.ToString(deger.ToString());
			return json.Substring(1, json.Length - 2);
		}

	}
}
