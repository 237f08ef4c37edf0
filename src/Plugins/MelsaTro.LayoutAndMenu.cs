/*
 * Builds the plugin's WPF interface in code and processes two REST responses. InitializeComponent
 * creates a two-row grid with a top label and a tab control. The tab control holds an order list
 * tab and a scrollable settings tab, and the method wires the size, initialization, tab selection,
 * fetch and save handlers. CreateSettingGrid lays the settings out as label and input pairs.
 * HandleGetMenuResponse goes through the fetched categories and products, finds or creates each
 * product through db_controls, and records product and portion mappings. It then stores the fetch
 * time in settings and re-enables the fetch button on the UI thread, while HandleLoginResponse
 * keeps the session token from a successful login.
 */
using System;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Common;
using RestSharp;
using Magnet.Api.Admin;
using Magnet.Api.Admin.DTO;
using HttpStatusCode = System.Net.HttpStatusCode;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Plugins
{
    public partial class MelsaTro : UserControl, IPlugin
    {
        
        private static string debugm = "";
        private static string sentity = "";

        /// <summary>
        /// Set to this in InitializeComponent, so handlers attached through it are attached to the
        /// control itself.
        /// </summary>
        internal MelsaTro tasiyici;
        internal Grid temel;
        internal TextBlock toplabel;
        internal TabControl tabControl;
        internal TabItem order_tab;
        internal DataGrid order_grid;
        internal TabItem setting_tab;
        internal GroupBox samba_setting_group;
        internal TextBlock message_server_address;
        internal TextBox samba_ms;
        internal TextBlock sambapos_user_name;
        internal ComboBox samba_user;
        internal TextBlock sambapos_user_password;
        internal TextBox samba_password;
        internal TextBlock application_name;
        internal ComboBox samba_app;
        internal TextBlock terminal_name;
        internal ComboBox samba_terminal;
        internal TextBlock department_name;
        internal ComboBox samba_department;
        internal TextBlock entity_type;
        internal ComboBox samba_entity;
        internal TextBlock ticket_type;
        internal ComboBox samba_ticket;
        internal TextBlock point_usage_calculator;
        internal ComboBox samba_point;
        internal TextBlock discount_calculator;
        internal ComboBox samba_discount;
        internal GroupBox order_setting_group;
        internal TextBlock user_name;
        internal TextBox resta_user;
        internal TextBlock password;
        internal TextBox resta_password;
        internal GroupBox melsatro_fetch_menu;
        internal Button fetch_button;
        internal GroupBox other_settings;
        internal ComboBox dilsecimi;
        internal ComboBox debugmode;
        internal Button kaydet_button;

        /// <summary>
        /// The whole tree is built between BeginInit and EndInit, and the Initialized handler is
        /// attached before EndInit, so it runs once construction finishes. No captions or texts are
        /// set here. Row 0 of temel sizes to the label and row 1 gives the tab control all
        /// remaining height.
        /// </summary>
        public void InitializeComponent()
        {
            BeginInit();

            tasiyici = this;
            tasiyici.SizeChanged += tasiyici_SizeChanged;
            tasiyici.Initialized += tasiyici_Initialized;

            temel = new Grid();
            temel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            temel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            toplabel = new TextBlock();
            Grid.SetRow(toplabel, 0);
            temel.Children.Add(toplabel);

            tabControl = new TabControl();
            tabControl.SelectionChanged += TabControl_SelectionChanged;
            Grid.SetRow(tabControl, 1);
            temel.Children.Add(tabControl);

            // order list tab
            order_grid = new DataGrid { AutoGenerateColumns = false };
            // The constructor sets the headers by index, so the columns exist from the start.
            foreach (string sutun in new[] { "melsatro_order_id", "accepted_at", "status", "total", "full_name", "phone" })
            {
                order_grid.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding(sutun) });
            }
            order_tab = new TabItem { Content = order_grid };
            tabControl.Items.Add(order_tab);

            // point of sale settings
            message_server_address = new TextBlock();
            samba_ms = new TextBox();
            sambapos_user_name = new TextBlock();
            samba_user = new ComboBox();
            sambapos_user_password = new TextBlock();
            samba_password = new TextBox();
            application_name = new TextBlock();
            samba_app = new ComboBox();
            terminal_name = new TextBlock();
            samba_terminal = new ComboBox();
            department_name = new TextBlock();
            samba_department = new ComboBox();
            entity_type = new TextBlock();
            samba_entity = new ComboBox();
            ticket_type = new TextBlock();
            samba_ticket = new ComboBox();
            point_usage_calculator = new TextBlock();
            samba_point = new ComboBox();
            discount_calculator = new TextBlock();
            samba_discount = new ComboBox();
            samba_setting_group = new GroupBox
            {
                Content = CreateSettingGrid(
                    message_server_address, samba_ms,
                    sambapos_user_name, samba_user,
                    sambapos_user_password, samba_password,
                    application_name, samba_app,
                    terminal_name, samba_terminal,
                    department_name, samba_department,
                    entity_type, samba_entity,
                    ticket_type, samba_ticket,
                    point_usage_calculator, samba_point,
                    discount_calculator, samba_discount)
            };

            // order service settings
            user_name = new TextBlock();
            resta_user = new TextBox();
            password = new TextBlock();
            resta_password = new TextBox();
            order_setting_group = new GroupBox
            {
                Content = CreateSettingGrid(
                    user_name, resta_user,
                    password, resta_password)
            };

            // menu fetch
            fetch_button = new Button();
            fetch_button.Click += fetch_button_Click;
            melsatro_fetch_menu = new GroupBox { Content = fetch_button };

            // other settings
            dilsecimi = new ComboBox();
            debugmode = new ComboBox();
            StackPanel otherPanel = new StackPanel();
            otherPanel.Children.Add(dilsecimi);
            otherPanel.Children.Add(debugmode);
            other_settings = new GroupBox { Content = otherPanel };

            kaydet_button = new Button();
            kaydet_button.Click += kaydet_button_Click;

            StackPanel settingsPanel = new StackPanel();
            settingsPanel.Children.Add(samba_setting_group);
            settingsPanel.Children.Add(order_setting_group);
            settingsPanel.Children.Add(melsatro_fetch_menu);
            settingsPanel.Children.Add(other_settings);
            settingsPanel.Children.Add(kaydet_button);

            setting_tab = new TabItem
            {
                Content = new ScrollViewer
                {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    Content = settingsPanel
                }
            };
            tabControl.Items.Add(setting_tab);

            Content = temel;

            EndInit();
        }

        /// <summary>
        /// Takes elements in label/input order. Each even index starts a new auto-height row in
        /// column 0, and the following odd index fills column 1 of the same row.
        /// </summary>
        private static Grid CreateSettingGrid(params UIElement[] elements)
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            for (int i = 0; i < elements.Length; i++)
            {
                // Pairs share a row: with 4 elements, indexes 0 and 1 go to row 0 and indexes 2
                // and 3 to row 1. An odd count leaves the last element alone in column 0.
                int row = i / 2;
                if (i % 2 == 0)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                Grid.SetRow(elements[i], row);
                Grid.SetColumn(elements[i], i % 2);
                grid.Children.Add(elements[i]);
            }
            return grid;
        }

        /// <summary>
        /// The menu is only processed when the request completed, data is present and ErrorCode is
        /// NoError. The fetch time is still saved and the button is re-enabled on any other
        /// outcome.
        /// </summary>
        void HandleGetMenuResponse(IRestResponse<BaseResponse<MenuDTO>> response)
        {
            if (response?.ResponseStatus == ResponseStatus.Completed
                && response.Data != null && response.Data.ErrorCode == Magnet.Api.Common.ErrorCodes.NoError)
            {
                // Categories are kept as {ID, Name} string pairs so products can find their
                // category name by ID text.
                List<string[]> categories = new List<string[]>();
                List<string[]> products = new List<string[]>();
                
                foreach (var c in response.Data.Data.Categories)
                {
                    categories.Add(new string[] { c.ID.ToString(), c.Name.ToString() });
                }

                foreach (var product in response.Data.Data.Products)
                {
                    products.Add(new string[] { product.ID.ToString(), product.Name.ToString() });

                    // The match is done with Contains on the {ID, Name} pair, so a category whose
                    // name equals the product's CategoryID text can also match. If nothing
                    // matches, the product goes into the misc group.
                    var item = categories.FirstOrDefault(c => c.Contains(product.CategoryID.ToString()));
                    int product_id = product.ID;
                    // Falls back to misc when no category pair contains the product's CategoryID.
                    String category = item != null ? item[1].ToString() : misc;
                    String product_name = product.Name.ToString();
                    String product_price = product.Price.ToString();
                    int new_product_id = 0;

                    db_controls dbc = new db_controls();

                    // The product is looked up by name; an empty result takes the create branch
                    // below.
                    String sambaId = dbc.sambaurunisimbul(product_name);

                    if (sambaId == "")
                    {
                        // If creation throws a WebException, the product is skipped and no
                        // mapping is written, so the next fetch creates it again.
                        DataTable dt = new DataTable();
                        try
                        {
                            dt.Columns.Add("Name", typeof(string));
                            dt.Columns.Add("Price", typeof(decimal));
                            // Each size becomes a Name/Price row. With at least one size the
                            // portioned creation call is used, otherwise the single-price call
                            // with product_price.
                            foreach (var size in product.Sizes)
                            {
                                dt.Rows.Add(size.Name, size.Price);
                            }
                            if (dt.Rows.Count > 0)
                            {
                                // porsiyonlu ürünekleme
                                new_product_id = dbc.gqlporsiyonluurunekle(access_token, product_name, category, product_price, dt);
                            } else
                            {
                                // normal ürün ekleme
                                new_product_id = dbc.gqlurunekle(access_token, product_name, category, product_price);
                            }
                        }
                        catch (WebException ex)
                        {
                            // The response body, when there is one, replaces the exception message
                            // and is written to the console.
                            String responseText = ex.Message;
                            if (ex.Response != null)
                            {
                                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                                {
                                    responseText = reader.ReadToEnd();
                                    Console.WriteLine(responseText);
                                }
                            }
                            // Skips the mapping and portion steps for this product only; the loop
                            // continues with the next product.
                            continue;
                        }
                    }
                    else
                    {
                        // An existing product's stored id text is parsed and used as the new id in
                        // the mapping row.
                        new_product_id = Convert.ToInt32(sambaId);
                    }
                    
                    // The mapping row is keyed by the fetched product's own ID and only written
                    // when none exists, so repeated fetches do not insert it twice.
                    if (dbc.sambaurunbul(product_id) == "")
                    {
                        // insert product table
                        dbc.urunekle(product_id, new_product_id, product_name, product_price);
                    }

                    //insert portion table
                    foreach (var portion in product.Sizes)
                    {
                        String portioname = portion.Name;
                        int portionId = portion.ID;
                        String portionExternalId = portion.ExternalID;
                        decimal portionprice = portion.Price;

                        // Looked up by name again for each portion; portions are written only when
                        // this returns a non-empty id.
                        String samba_product_id = dbc.sambaurunisimbul(product_name);
                        if (samba_product_id != "")
                        {
                            // Portions are matched by name within the product, so a size whose
                            // name already exists is not added again even if its ID differs.
                            String samba_portion_id = dbc.porsiyonisimbul(portioname, samba_product_id);
                            if(samba_portion_id == "")
                            {
                                try
                                {
                                    // A null or non-numeric ExternalID becomes 0.
                                    int.TryParse(portionExternalId, out int externalId);
                                    // Stores the fetched portion ID, the parsed external id, the
                                    // looked-up product id, the name and the price as text.
                                    dbc.porsiyonekle(portionId, externalId, Convert.ToInt32(samba_product_id), portioname, portionprice.ToString());
                                }
                                catch (WebException ex)
                                {
                                    // A failed portion is logged and the loop moves on to the next
                                    // size, leaving that portion unrecorded until a later fetch.
                                    String responseText = ex.Message;
                                    if (ex.Response != null)
                                    {
                                        using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                                        {
                                            responseText = reader.ReadToEnd();
                                            Console.WriteLine(responseText);
                                        }
                                    }
                                }
                            }
                        }                        
                        
                    }
                }
                //only read the menu items
                foreach (var option_group in response.Data.Data.Options)
                {
                    
                }
            }
            // Saved whatever the response outcome, so fetch_son holds the last attempt rather than
            // the last success.
            Plugins.Properties.Settings.Default["fetch_son"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Plugins.Properties.Settings.Default.Save();


            // Dispatcher.Invoke runs the update synchronously on the thread that owns
            // fetch_button, which WPF requires for changing its properties.
            fetch_button.Dispatcher.Invoke(new Action(() =>
            {
                // Appends the current time in yyyy-MM-dd HH:mm:ss form and a closing parenthesis
                // to fetch_menu_text.
                fetch_button.Content = fetch_menu_text + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ")";
                fetch_button.IsEnabled = true;
            }));

        }

        /// <summary>
        /// On any failed, incomplete or null response the previous _sessionToken is left unchanged.
        /// </summary>
        static void HandleLoginResponse(IRestResponse<LoginResponse> response)
        {
            if (response?.ResponseStatus == ResponseStatus.Completed && response.Data != null && response.Data.ErrorCode == Magnet.Api.Common.ErrorCodes.NoError)
            {
                _sessionToken = response.Data.SessionToken;
            }
        }
    }  // MelsaTro class ends here 
}  // namespace ends here
