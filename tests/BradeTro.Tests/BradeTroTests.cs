using Android.App;
using Android.Content;
using Android.Webkit;
using Android.Widget;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace BradeTro.Tests
{
    // The Android stand-in keeps static state (running activities, toasts, the open dialog): the tests stay in this one class, which xunit runs one test at a time.
    public class BradeTroTests : IDisposable
    {
        static readonly string api_url = "http://127.0.0.1:" + FreePort();
        readonly string home = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// A static constructor runs once, before the first instance is built, so one listener
        /// thread serves every test.
        /// </summary>
        static BradeTroTests() { Api.Program.Start(api_url); }

        /// <summary>
        /// xunit builds a new instance for each test, so every test has its own empty home; the
        /// environment variables are process-wide and stay set until the next constructor
        /// overwrites them.
        /// </summary>
        public BradeTroTests()
        {
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("BRADETRO_API_URL", api_url);
            Activity.Running.Clear();
            Toast.Shown.Clear();
            Activity.Opened.Clear();
            AlertDialog.Open = null;
        }

        /// <summary>
        /// Deletes the temporary home and everything saved in it after each test.
        /// </summary>
        public void Dispose() { Directory.Delete(home, true); }

        /// <summary>
        /// Binding to port 0 lets the system pick a free port, and stopping the listener at once
        /// frees it again, so the port is only free at that moment, not reserved.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Points the app at a port that was just freed and has no listener, so a request to the
        /// API fails to connect.
        /// </summary>
        static void NothingListening()
        {
            Environment.SetEnvironmentVariable("BRADETRO_API_URL", "http://127.0.0.1:" + FreePort());
        }

        string Saved(string file_name) { return File.ReadAllText(Path.Combine(home, "Documents", file_name)); }

        /// <summary>
        /// The first argument is the value and the second the file name, as the later reads of
        /// Saved("user_id") giving "admin" show.
        /// </summary>
        static void SaveLogIn()
        {
            new load_data_from_local().write_data("admin", "user_id");
            new load_data_from_local().write_data("admin123", "user_password");
        }

        /// <summary>
        /// The throwaway Activity is never added to Running, and the stub runs each OnCreate
        /// synchronously, so the last running activity is whichever screen the start settled on:
        /// LogActivity or MainActivity, as the tests below expect.
        /// </summary>
        static Activity Start()
        {
            new Activity().StartActivity(typeof(StartActivity));
            return Activity.Running.Last();
        }

        /// <summary>
        /// Polls every 20 ms until no ProgressDialog is open, which these tests treat as the log-in
        /// attempt being done; there is no timeout, so a dialog that never closes hangs the test.
        /// </summary>
        static Activity LogIn(string user_name, string password)
        {
            var top = Start();
            top.FindViewById<EditText>(Resource.Id.act_log_txt_user_name).Text = user_name;
            top.FindViewById<EditText>(Resource.Id.act_log_txt_password).Text = password;
            top.FindViewById<Button>(Resource.Id.act_log_btn_log).PerformClick();
            while (AlertDialog.Open is ProgressDialog) Thread.Sleep(20);
            return Activity.Running.Last();
        }

        /// <summary>
        /// The stub WebView only records the last URL passed to LoadUrl, so this is the page the
        /// app asked for.
        /// </summary>
        static string PortalUrl(Activity top) { return top.FindViewById<WebView>(Resource.Id.AOC_webiew).Url; }

        [Fact]
        public void Start_with_no_saved_log_in_shows_the_log_in_screen()
        {
            // With no API reachable and nothing saved, the first screen must come up as the log-in
            // screen.
            NothingListening();
            var top = Start();
            Assert.IsType<LogActivity>(top);
            Assert.Equal("Log In", top.FindViewById<TextView>(Resource.Id.act_log_txt_title).Text);
        }

        [Fact]
        public void Log_in_with_a_trailing_space_and_query_characters_opens_the_portal_and_saves_the_log_in()
        {
            // The trailing space of "sara " is gone in both the URL and the saved name, and the
            // password is escaped in the URL only: # gives %23, + gives %2B and & gives %26, hence
            // pass%231%2B2%263, while the saved file keeps pass#1+2&3 as typed. Assert.Single also
            // shows that the log-in screen finished, leaving MainActivity alone.
            var top = LogIn("sara ", "pass#1+2&3");
            Assert.Equal("https://webportal.example/LogInAdmin?sara=pass%231%2B2%263", PortalUrl(Assert.IsType<MainActivity>(Assert.Single(Activity.Running))));
            Assert.Equal("sara", Saved("user_id"));
            Assert.Equal("pass#1+2&3", Saved("user_password"));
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
            SaveLogIn();
            Assert.Equal("https://webportal.example/LogInAdmin?admin=admin123", PortalUrl(Assert.IsType<MainActivity>(Start())));
        }

        [Fact]
        public void Back_on_the_main_screen_asks_to_exit_where_no_stays_yes_keeps_the_log_in_and_logout_clears_it()
        {
            SaveLogIn();
            var main = Start();
            main.OnBackPressed();
            // The order matters: "No" leaves MainActivity running, "Yes" closes every activity but
            // keeps the saved log-in, and "Logout" on a fresh start closes them all and leaves
            // both saved files empty.
            Assert.Equal("Exit", AlertDialog.Open.Title);
            AlertDialog.Open.Click("No");
            Assert.Same(main, Assert.Single(Activity.Running));
            main.OnBackPressed();
            AlertDialog.Open.Click("Yes");
            Assert.Empty(Activity.Running);
            Assert.Equal("admin", Saved("user_id"));
            Start().OnBackPressed();
            AlertDialog.Open.Click("Logout");
            Assert.Empty(Activity.Running);
            Assert.Equal("", Saved("user_id") + Saved("user_password"));
        }

        [Fact]
        public void Back_image_on_the_log_in_screen_closes_the_app()
        {
            Start().FindViewById<ImageView>(Resource.Id.act_log_img_back_btn).PerformClick();
            Assert.Empty(Activity.Running);
        }

        [Fact]
        public void Register_opens_the_registration_page_in_the_browser()
        {
            Start().FindViewById<Button>(Resource.Id.act_log_btn_register).PerformClick();
            // The stub records an external intent in Activity.Opened instead of opening a browser,
            // so exactly one view intent with the register URL is expected.
            var intent = Assert.Single(Activity.Opened);
            Assert.Equal(Intent.ActionView, intent.Action);
            Assert.Equal("https://webportal.example/Register", intent.Data.ToString());
        }

        [Fact]
        public void A_link_tapped_in_the_portal_stays_in_the_web_view()
        {
            SaveLogIn();
            var web_view = Start().FindViewById<WebView>(Resource.Id.AOC_webiew);
            // TapLink first asks the page's WebViewClient, so the URL only changes if the client
            // declines the link or loads it itself; either way it stays in the web view.
            web_view.TapLink("https://webportal.example/Orders");
            Assert.Equal("https://webportal.example/Orders", web_view.Url);
        }

        [Fact]
        public void Json_of_the_api_turns_into_a_data_table_and_back()
        {
            var ld = new load_data_from_local();
            string json = "[{\"Message\":\"Logged In\",\"TokenValue\":\"abc\"},{\"Message\":\"Wrong\",\"TokenValue\":\"\"}]";
            // Each JSON object becomes one row and each key a column, so two objects give two
            // rows.
            var dt = ld.JsonStringToDataTable(json);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("abc", dt.Rows[0]["TokenValue"]);
            Assert.Equal("Wrong", dt.Rows[1]["Message"]);
            // Serialising back gives the exact input string, so key order and quoting survive the
            // round trip, while a table with no rows gives an empty string rather than "[]".
            Assert.Equal(json, ld.DataTableToJSONWithStringBuilder(dt));
            Assert.Equal("", ld.DataTableToJSONWithStringBuilder(new DataTable()));
        }
    }
}
