using Android.App;
using Android.Webkit;
using Android.Widget;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace BradeTro.Tests
{
    // The Android stand-in keeps static state (running activities, toasts, the open dialog): the tests stay in this one class, which xunit runs one test at a time.
    public class JobTests : IDisposable
    {
        static readonly string api_url = "http://127.0.0.1:" + FreePort();
        readonly string home = Directory.CreateTempSubdirectory().FullName;

        static JobTests() { Api.Program.Start(api_url); }

        public JobTests()
        {
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("BRADETRO_API_URL", api_url);
            Activity.Running.Clear();
            Toast.Shown.Clear();
            AlertDialog.Open = null;
        }

        public void Dispose() { Directory.Delete(home, true); }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void NothingListening()
        {
            Environment.SetEnvironmentVariable("BRADETRO_API_URL", "http://127.0.0.1:" + FreePort());
        }

        string Saved(string file_name) { return File.ReadAllText(Path.Combine(home, "Documents", file_name)); }

        static Activity Start()
        {
            new Activity().StartActivity(typeof(StartActivity));
            return Activity.Running.Last();
        }

        static Activity LogIn(string user_name, string password)
        {
            var top = Start();
            top.FindViewById<EditText>(Resource.Id.act_log_txt_user_name).Text = user_name;
            top.FindViewById<EditText>(Resource.Id.act_log_txt_password).Text = password;
            top.FindViewById<Button>(Resource.Id.act_log_btn_log).PerformClick();
            while (AlertDialog.Open is ProgressDialog) Thread.Sleep(20);
            return Activity.Running.Last();
        }

        static string PortalUrl(Activity top) { return top.FindViewById<WebView>(Resource.Id.AOC_webiew).Url; }

        [Fact]
        public void Start_with_no_saved_log_in_shows_the_log_in_screen()
        {
            NothingListening();
            var top = Start();
            Assert.IsType<LogActivity>(top);
            Assert.Equal("Log In", top.FindViewById<TextView>(Resource.Id.act_log_txt_title).Text);
        }

        [Fact]
        public void Log_in_with_a_hash_in_the_password_opens_the_portal_and_saves_the_log_in()
        {
            var top = LogIn("sara", "pass#123");
            Assert.Equal("https://webportal.example/LogInAdmin?sara=pass#123", PortalUrl(Assert.IsType<MainActivity>(Assert.Single(Activity.Running))));
            Assert.Equal("sara", Saved("user_id"));
            Assert.Equal("pass#123", Saved("user_password"));
        }

        [Fact]
        public void Log_in_refused_shows_the_message_of_the_api_and_stays()
        {
            Assert.IsType<LogActivity>(LogIn("sara", "wrong"));
            Assert.Equal(new[] { "User Name or Password is Wrong" }, Toast.Shown);
        }

        [Fact]
        public void Log_in_with_no_api_asks_to_check_the_connection()
        {
            NothingListening();
            Assert.IsType<LogActivity>(LogIn("sara", "pass#123"));
            Assert.Equal(new[] { "Please Check your internet connection" }, Toast.Shown);
        }

        [Fact]
        public void Start_with_a_saved_log_in_opens_the_portal_at_once()
        {
            new load_data_from_local().write_data("admin", "user_id");
            new load_data_from_local().write_data("admin123", "user_password");
            Assert.Equal("https://webportal.example/LogInAdmin?admin=admin123", PortalUrl(Assert.IsType<MainActivity>(Start())));
        }
    }
}
