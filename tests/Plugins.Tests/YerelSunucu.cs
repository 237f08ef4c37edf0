/*
 * Gives restaclient tests a real HTTP endpoint on a free loopback port. A background loop records
 * each request into properties that the test reads after its callback fires.
 */
namespace Plugins.Tests
{
    using System;
    using System.Collections.Specialized;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web;

    /// <summary>
    /// The ordering service on 127.0.0.1 for the tests: answers every request with one fixed JSON
    /// reply and keeps what the last request sent.
    /// </summary>
    sealed class YerelSunucu : IDisposable
    {
        private readonly HttpListener dinleyici = new HttpListener();
        private readonly string cevap;

        public string Adres { get; private set; }
        public string Yontem { get; private set; }
        public string Yol { get; private set; }
        public NameValueCollection Sorgu { get; private set; }
        public NameValueCollection Form { get; private set; }

        public YerelSunucu(string cevap)
        {
            this.cevap = cevap;
            TcpListener bos = new TcpListener(IPAddress.Loopback, 0);
            bos.Start();
            // Port 0 makes the system pick a free port. The probe listener is stopped so that
            // HttpListener can bind that same port.
            int port = ((IPEndPoint)bos.LocalEndpoint).Port;
            bos.Stop();

            Adres = "http://127.0.0.1:" + port + "/";
            dinleyici.Prefixes.Add(Adres);
            dinleyici.Start();
            Task.Run(() => Dinle());
        }

        private void Dinle()
        {
            while (true)
            {
                HttpListenerContext baglam;
                // GetContext throws once Dispose closes the listener, and that ends the loop.
                try { baglam = dinleyici.GetContext(); }
                catch { return; }

                string govde = new StreamReader(baglam.Request.InputStream, Encoding.UTF8).ReadToEnd();
                // These properties are written before the reply is sent, so they are already set
                // when the client's callback runs.
                Yontem = baglam.Request.HttpMethod;
                Yol = baglam.Request.Url.AbsolutePath;
                Sorgu = HttpUtility.ParseQueryString(baglam.Request.Url.Query);
                // The body is parsed as URL-encoded pairs, so POST fields land in Form and GET
                // fields in Sorgu.
                Form = HttpUtility.ParseQueryString(govde);

                byte[] yanit = Encoding.UTF8.GetBytes(cevap);
                baglam.Response.ContentType = "application/json";
                // The length counts UTF-8 bytes, so a letter such as ü counts as two.
                baglam.Response.ContentLength64 = yanit.Length;
                baglam.Response.OutputStream.Write(yanit, 0, yanit.Length);
                baglam.Response.Close();
            }
        }

        public void Dispose()
        {
            dinleyici.Close();
        }
    }
}
