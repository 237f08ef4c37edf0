/*
 * Confirmation window that can be closed only through its confirm or cancel buttons. Each button
 * sets the close flag, passes the order number shown in the siparisno label to a new MelsaTro
 * instance, then closes. OnClosing cancels any other close attempt while the flag is still 0.
 */
using System.Windows;
using System.ComponentModel;

namespace Plugins
{
    /// <summary>
    /// onay.xaml etkileşim mantığı
    /// </summary>
    public partial class onay : Window
    {
        /// <summary>
        /// 0 blocks closing; both buttons set it to 1 before calling Close.
        /// </summary>
        int kapat = 0;

        public onay()
        {
            InitializeComponent();
        }


        private void button_Click(object sender, RoutedEventArgs e)  // onayla
        {            
            kapat = 1;
             // A fresh MelsaTro instance is created for each click.
             MelsaTro win = new MelsaTro();
            win.islemyap(siparisno.Content.ToString());
        Close();
        }

        private void button_Copy_Click(object sender, RoutedEventArgs e)  // iptal et
        {
            kapat = 1;
            MelsaTro win = new MelsaTro();
            win.iptalyap(siparisno.Content.ToString());
            Close();
        }


        protected override void OnClosing(CancelEventArgs e)
        {
          // Title-bar closes and Alt+F4 land here with the flag at 0 and are cancelled; Closing
          // handlers still run first.
          if (kapat == 0) {
              // close can be cancelled
                base.OnClosing(e);
                e.Cancel = true;
                }
        }

       
    }
}
