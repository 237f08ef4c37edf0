/*
 * A WPF plug-in page, exported through MEF, that shows stored MelsaTro orders and localized
 * settings labels inside SambaPOS. Its constructor sends unhandled exceptions to Telemetry and
 * reads the SambaPOS connection string from the settings file. It publishes that string through
 * Application.Current.Properties, runs a database check, then loads the order table into the grid.
 * Labels and message texts are taken from resources, using a language suffix chosen from the saved
 * settings. timer_calistir starts a one-second dispatcher timer, with an application-wide flag so
 * that only one instance starts one.
 */
namespace Plugins
{
    using System;
    using System.Xml;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel.Composition;
    using System.Data.SqlClient;
    using Common;
    using Newtonsoft.Json;
    using plugins;
    using RestSharp;
    using System.Threading.Tasks;

    [Export("PluginForSambaIn", typeof(IPlugin))]
    [PluginMetadata("MelsaTro", "1.0.6", "SambaPOS", "MelsaTro")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MelsaTro : UserControl, IPlugin
    {
        int count = 1;
        int refreshcount = 1;
        /// <summary>
        /// These five fields are static, so every instance the container creates shares them,
        /// unlike the instance fields around them.
        /// </summary>
        static private dynamic responsejson;
        static private plugins.restaclient _restaclient;
        static private string _sessionToken;

        static private string access_token;
        static private string terminal_id;

        System.Windows.Threading.DispatcherTimer timer = null;
        int samba_baglanti = 0;
        int gloria_app = 0;
        int eslesme = 0;

        /// <summary>
        /// Only misc has a fixed value; the *_text fields below start empty and the constructor
        /// fills them from resources for later messages.
        /// </summary>
        string misc = "Misc";
        string fetch_menu_text = "";
        string settings_saved_text = "";
        string customer_text = "";
        string address_text = "";
        string melsatro_integration_text = "";
        string we_record_text = "";
        string from_text = "";
        string accepted_text = "";
        string rejected_text = "";
        string never_text = "";
        string please_wait_text="";
        string waiting_text = "";
        string source_text = "";
        string payment_type_text = "";
        string order_type_text = "";
        string delivery_text = "";
        string pickup_text = "";


        #region Constructor
        public MelsaTro()
        {
            InitializeComponent();
            toplabel.Text = "MelsaTro Integration for SambaPOS " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // The plug-in is created NonShared, so each new instance first removes these static
            // handlers and adds them again, and one exception is reported once.
            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            TaskScheduler.UnobservedTaskException -= new System.EventHandler<System.Threading.Tasks.UnobservedTaskExceptionEventArgs>(TaskScheduler_UnobservedTaskException);
            Application.Current.DispatcherUnhandledException -= new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            TaskScheduler.UnobservedTaskException += new System.EventHandler<System.Threading.Tasks.UnobservedTaskExceptionEventArgs>(TaskScheduler_UnobservedTaskException);
            Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(DispatcherUnhandledException);

            Telemetry.TrackEvent("Application started", null, null);

            // If the settings file or its ConnectionString element is missing, Load throws or
            // SelectSingleNode returns null, so the constructor fails here.
            System.Xml.XmlDocument xmldosyasi_db = new System.Xml.XmlDocument();
            xmldosyasi_db.Load(@"C:\ProgramData\SambaPOS\SambaPOS5\SambaSettings.txt");
            // ChildNodes[0] is the first child of the element, and its InnerText becomes the
            // connection string.
            XmlNode xmlnode_db = xmldosyasi_db.DocumentElement.SelectSingleNode("ConnectionString").ChildNodes[0];

            String connection_string = xmlnode_db.InnerText;
            // Stored under an application-wide key so other code in the process can read the same
            // connection string.
            Application.Current.Properties["connection_string"] = connection_string;

            db_controls control_db = new db_controls();
            control_db.dbuygunmu();

            // Read back from the shared property rather than the local, so the query uses whatever
            // that key holds after dbuygunmu has run.
            connection_string = Application.Current.Properties["connection_string"].ToString();

            SqlConnection conn = new SqlConnection(@connection_string);
            // Ordering by id descending puts the newest stored orders at the top of the grid.
            string q = "select * from in_melsatro_orders order by id desc";
            SqlCommand command = new SqlCommand(q, conn);

            // Fill opens the closed connection itself and closes it again, so no explicit Open or
            // Close is needed.
            SqlDataAdapter adp = new SqlDataAdapter(command);
            DataTable dt = new DataTable("in_melsatro_orders");
            adp.Fill(dt);
            // The grid is bound to the table's DefaultView, so rows show without being copied into
            // another collection.
            order_grid.ItemsSource = dt.DefaultView;
            string dil="en";
            // Only an exact "Türkçe" selects "tr", and any other value falls back to "en"; for
            // example, "Türkçe" makes the next key "melsatro_order_id_tr".
            if (Plugins.Properties.Settings.Default.dil.ToString() == "Türkçe") { dil = "tr"; } else { dil = "en"; } 
            // Columns are set by index, so the grid must have at least six columns;
            // ResourceManager.GetString returns null for a missing key, which leaves that header
            // empty.
            order_grid.Columns[0].Header = Plugins.Properties.Resources.ResourceManager.GetString("melsatro_order_id_" + dil);
            order_grid.Columns[1].Header = Plugins.Properties.Resources.ResourceManager.GetString("accepted_at_" + dil);
            order_grid.Columns[2].Header = Plugins.Properties.Resources.ResourceManager.GetString("status_" + dil);
            order_grid.Columns[3].Header = Plugins.Properties.Resources.ResourceManager.GetString("total_" + dil);
            order_grid.Columns[4].Header = Plugins.Properties.Resources.ResourceManager.GetString("full_name_" + dil);
            order_grid.Columns[5].Header = Plugins.Properties.Resources.ResourceManager.GetString("phone_" + dil);

            order_tab.Header = Plugins.Properties.Resources.ResourceManager.GetString("orders_" + dil);
            setting_tab.Header= Plugins.Properties.Resources.ResourceManager.GetString("settings_" + dil);
            samba_setting_group.Header= Plugins.Properties.Resources.ResourceManager.GetString("sambapos_settings_" + dil);
            other_settings.Header=Plugins.Properties.Resources.ResourceManager.GetString("other_settings_" + dil);
            melsatro_fetch_menu.Header= Plugins.Properties.Resources.ResourceManager.GetString("melsatro_fetch_menu_" + dil);
            message_server_address.Text= Plugins.Properties.Resources.ResourceManager.GetString("message_server_address_" + dil);
            sambapos_user_name.Text=Plugins.Properties.Resources.ResourceManager.GetString("sambapos_user_name_" + dil);
            sambapos_user_password.Text=Plugins.Properties.Resources.ResourceManager.GetString("sambapos_user_password_" + dil);
            application_name.Text= Plugins.Properties.Resources.ResourceManager.GetString("application_name_" + dil);
            terminal_name.Text=Plugins.Properties.Resources.ResourceManager.GetString("terminal_name_" + dil);
            department_name.Text=Plugins.Properties.Resources.ResourceManager.GetString("department_name_" + dil);
            // Unlike its neighbours, this text goes into a field rather than a visible label.
            order_type_text=Plugins.Properties.Resources.ResourceManager.GetString("order_type_" + dil);
            entity_type.Text=Plugins.Properties.Resources.ResourceManager.GetString("entity_type_" + dil);
            ticket_type.Text=Plugins.Properties.Resources.ResourceManager.GetString("ticket_type_" + dil);
            point_usage_calculator.Text=Plugins.Properties.Resources.ResourceManager.GetString("point_usage_calculator_" + dil);
            discount_calculator.Text= Plugins.Properties.Resources.ResourceManager.GetString("discount_calculator_" + dil);
            user_name.Text= Plugins.Properties.Resources.ResourceManager.GetString("user_name_" + dil);
            password.Text= Plugins.Properties.Resources.ResourceManager.GetString("password_" + dil);

            kaydet_button.Content= Plugins.Properties.Resources.ResourceManager.GetString("save_" + dil);
            order_setting_group.Header= Plugins.Properties.Resources.ResourceManager.GetString("melsatro_settings_" + dil);
            
            fetch_menu_text= Plugins.Properties.Resources.ResourceManager.GetString("fetch_menu_" + dil);
            settings_saved_text= Plugins.Properties.Resources.ResourceManager.GetString("settings_saved_" + dil);
            customer_text= Plugins.Properties.Resources.ResourceManager.GetString("customer_" + dil);
            address_text= Plugins.Properties.Resources.ResourceManager.GetString("address_" + dil);
            melsatro_integration_text =Plugins.Properties.Resources.ResourceManager.GetString("melsatro_integration_" + dil);
            we_record_text = Plugins.Properties.Resources.ResourceManager.GetString("we_record_" + dil);
            from_text= Plugins.Properties.Resources.ResourceManager.GetString("from_" + dil);
            accepted_text= Plugins.Properties.Resources.ResourceManager.GetString("accepted_" + dil);
            rejected_text= Plugins.Properties.Resources.ResourceManager.GetString("rejected_" + dil);
            never_text= Plugins.Properties.Resources.ResourceManager.GetString("never_" + dil);
            please_wait_text= Plugins.Properties.Resources.ResourceManager.GetString("please_wait_" + dil);
            waiting_text= Plugins.Properties.Resources.ResourceManager.GetString("waiting_" + dil);
            source_text= Plugins.Properties.Resources.ResourceManager.GetString("source_" + dil);

            delivery_text = Plugins.Properties.Resources.ResourceManager.GetString("delivery_" + dil);
            pickup_text = Plugins.Properties.Resources.ResourceManager.GetString("pickup_" + dil);
            payment_type_text = Plugins.Properties.Resources.ResourceManager.GetString("payment_type_" + dil);
        }
        /// <summary>
        /// ExceptionObject may be a non-Exception object, and then the as cast passes null to
        /// Telemetry.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;
            Telemetry.TrackException(exception);
        }
        /// <summary>
        /// This handler only reports the exception; it does not call SetObserved.
        /// </summary>
        static void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            Telemetry.TrackException(e.Exception);
        }
        /// <summary>
        /// Handled is not set, so after reporting, WPF continues with its normal handling of the
        /// exception.
        /// </summary>
        static void DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Telemetry.TrackException(e.Exception);
        }
        #endregion

        /// <summary>
        /// Starts the polling timer at most once per application, because the guard lives in
        /// Application.Current.Properties and not in this instance.
        /// </summary>
        private void timer_calistir()
        {
            // The "resta_timer" key must already hold a value, since ToString on a missing key's
            // null throws; only a call that sees "0" creates a timer.
            if (Application.Current.Properties["resta_timer"].ToString() == "0")
            {
                // The flag is set to "1" before the timer is built, so later instances skip this
                // block and their own timer field stays null.
                Application.Current.Properties["resta_timer"] = "1";
                timer = new System.Windows.Threading.DispatcherTimer();
                // 1000 milliseconds, so timer_Tick runs on the UI dispatcher roughly once per
                // second.
                timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
                timer.IsEnabled = true;
            }
        }
    }
}
