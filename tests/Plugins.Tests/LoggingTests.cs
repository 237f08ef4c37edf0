/*
 * Checks that db_controls.logging adds one line to log.txt in the current working directory. The
 * line carries a local-time stamp and the message, and earlier lines stay in place.
 */
namespace Plugins.Tests
{
    using System;
    using System.IO;
    using Xunit;

    public class LoggingTests
    {
        [Fact]
        public void logging_appends_a_stamped_line_to_log_txt_in_the_working_folder()
        {
            string onceki = Directory.GetCurrentDirectory();
            string klasor = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(klasor);
            try
            {
                Directory.SetCurrentDirectory(klasor);
                File.WriteAllText("log.txt", "eski satır\n");

                new db_controls().logging("Control");

                string[] satirlar = File.ReadAllLines(Path.Combine(klasor, "log.txt"));
                Assert.Equal(2, satirlar.Length);
                Assert.Equal("eski satır", satirlar[0]);
                Assert.EndsWith(" Control", satirlar[1]);
                // The stamp format dd/MM/yyyy HH:mm:ss is exactly 19 characters
                // (2+1+2+1+4+1+2+1+2+1+2), so the message starts after it and a space.
                DateTime damga = DateTime.ParseExact(satirlar[1].Substring(0, 19), "dd/MM/yyyy HH:mm:ss", null);
                Assert.InRange(DateTime.Now - damga, TimeSpan.Zero, TimeSpan.FromMinutes(1));
            }
            finally
            {
                // The working directory belongs to the whole process. It is set back before the
                // folder is deleted, so later tests do not run in a removed folder.
                Directory.SetCurrentDirectory(onceki);
                Directory.Delete(klasor, true);
            }
        }
    }
}
