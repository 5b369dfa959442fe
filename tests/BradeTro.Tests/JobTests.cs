using Android.App;
using Android.Widget;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace BradeTro.Tests
{
    // The Android stand-in keeps static state (running activities, toasts, the open dialog): the tests stay in this one class, which xunit runs one test at a time.
    public class JobTests : IDisposable
    {
        readonly string home = Directory.CreateTempSubdirectory().FullName;

        public JobTests()
        {
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("BRADETRO_API_URL", "http://127.0.0.1:" + FreePort());
            Activity.Running.Clear();
            Toast.Shown.Clear();
            AlertDialog.Open = null;
        }

        public void Dispose() { Directory.Delete(home, true); }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            listener.Stop();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        static Activity Start()
        {
            new Activity().StartActivity(typeof(StartActivity));
            return Activity.Running.Last();
        }

        [Fact]
        public void Start_with_no_saved_log_in_shows_the_log_in_screen()
        {
            var top = Start();
            Assert.IsType<LogActivity>(top);
            Assert.Equal("Log In", top.FindViewById<TextView>(Resource.Id.act_log_txt_title).Text);
        }
    }
}
