namespace Example
{
    using System;
    using System.ComponentModel.Composition.Hosting;
    using System.Windows;
    using Common;

    /// <summary>
    /// Does the POS host's part: composes the plug-in's MEF export and shows it in a window.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The plug-in keeps its state in Application.Current.Properties, so the application
            // exists before the plug-in is created.
            Application uygulama = new Application();

            DirectoryCatalog katalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "Plugins.dll");
            CompositionContainer kap = new CompositionContainer(katalog);
            IPlugin eklenti = kap.GetExportedValue<IPlugin>("PluginForSambaIn");

            uygulama.Run(new Window { Title = "PluginForSambaIn", Width = 900, Height = 600, Content = eklenti });
        }
    }
}
