using System;
using System.IO;
using System.Linq;
using Android.Runtime;
using UglyToad.PdfPig;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>
    /// Runs the app on the device runtime against the web API of ApiServerFixture. There is one device
    /// per process, so every test that uses it is in the "ApiServer" collection.
    /// </summary>
    public static class AppScreen
    {
        private static readonly string DeviceDir = Path.Combine(Path.GetTempPath(), "edge4app-tests-" + Environment.ProcessId);

        /// <summary>Starts the app; a fresh device has no saved login and no files.</summary>
        public static string Start(bool freshDevice = true)
        {
            if (freshDevice && Directory.Exists(DeviceDir))
            {
                Directory.Delete(DeviceDir, true);
            }
            Environment.SetEnvironmentVariable("EDGE_DEVICE_DIR", DeviceDir);
            Device.Start(typeof(EDGE4App.Droid.MainActivity).Assembly);
            return Settle();
        }

        /// <summary>Does what the user does, lets the app settle and gives the screen as printed.</summary>
        public static string Do(Action action)
        {
            action();
            return Settle();
        }

        /// <summary>Starts the app on a fresh device, accepts the EULA and logs in.</summary>
        public static string LogIn(string name, string password)
        {
            Start();
            Do(() => Device.Tap("buttonAgree"));
            Device.Type("txtLoginName", name);
            Device.Type("txtPassword", password);
            return Do(() => Device.Tap("buttonLogin"));
        }

        /// <summary>The words of a PDF file written by the app, in reading order; the file holds one PDF from its first byte.</summary>
        public static string PdfText(string file)
        {
            string bytes = System.Text.Encoding.Latin1.GetString(File.ReadAllBytes(file));
            Assert.StartsWith("%PDF-", bytes);
            Assert.Equal(1, bytes.Split("%PDF-").Length - 1);
            using (PdfDocument pdf = PdfDocument.Open(file))
            {
                return string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
            }
        }

        /// <summary>The files the app saved to the device's Download folder whose names start with <paramref name="prefix"/>; shared storage takes no ':' in a name.</summary>
        public static string[] Saved(string prefix)
        {
            string downloads = Path.Combine(Device.Dir, "sdcard", "Download");
            string[] files = Directory.Exists(downloads) ? Directory.GetFiles(downloads, prefix + "*") : new string[0];
            Assert.All(files, f => Assert.DoesNotContain(":", Path.GetFileName(f)));
            return files;
        }

        private static string Settle()
        {
            Assert.True(Device.Drain(), "the app did not settle");
            string screen = Device.Screen();
            Assert.DoesNotContain("error:", screen);
            return screen;
        }
    }
}
