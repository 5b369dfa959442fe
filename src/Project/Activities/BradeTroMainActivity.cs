/*
 * Hosts the web portal in a WebView. On creation it reads the user ID and password saved by the
 * login screen and checks them against the same LogIn/LogInUser endpoint. It then either loads the
 * portal with the credentials in the query string or opens LogActivity. The back key offers exit,
 * cancel or logout; logout blanks both stored files, so the next launch sends empty credentials.
 * HybridWebViewClient keeps navigation inside the view.
 */
using Android.App;
using Android.Content.PM;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using System.Data;
using Java.Net;
using Android.Views;
using RestSharp;
using Android.Content;

namespace BradeTro
{
    [Activity(Label = "@string/app_name"
        , ScreenOrientation = ScreenOrientation.Portrait
        , MainLauncher = false
        , Theme = "@style/AppTheme")]
    public class MainActivity : Activity
    {

        private WebView webView;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.bradetro_web_view_layout);

            webView = FindViewById<WebView>(Resource.Id.AOC_webiew);

            /////START Javascript
            webView.Settings.JavaScriptEnabled = true;
            // JavaScript and DOM storage are both enabled for the portal pages.
            webView.Settings.DomStorageEnabled = true;
            webView.SetWebViewClient(new HybridWebViewClient());
            webView.SetWebChromeClient(new WebChromeClient());
            
            load_data_from_local ld = new load_data_from_local();
            string us = "";
            string pwd = "";
            us = ld.load_data("user_id");
            // load_data returns an empty string when a file is missing, as on first run, and those
            // empty values are still sent to the server.
            pwd = ld.load_data("user_password");

            // The check runs synchronously inside OnCreate, before anything is loaded into the
            // view.
            if (log_authenticate(us, pwd))
            {
                // The escaped user ID becomes the query key and the escaped password its value,
                // e.g. user a b with password x&y gives ?a%20b=x%26y; the return skips opening the
                // login screen.
                webView.LoadUrl("https://webportal.example/LogInAdmin?" + System.Uri.EscapeDataString(us) + "=" + System.Uri.EscapeDataString(pwd)); return;
            }
            // This activity is not finished here when LogActivity is started.
            StartActivity(typeof(LogActivity));
        }


        /// <summary>
        /// Returns true only when the reply parses into a table whose first row has a non-empty
        /// TokenValue; network errors, an empty reply with no TokenValue column, or any parse
        /// exception land in the catch and give false.
        /// </summary>
        bool log_authenticate(string user_id, string password)
        {
            bool act_done = false;
            load_data_from_local ld = new load_data_from_local();
            try
            {
                string url = System.Environment.GetEnvironmentVariable("BRADETRO_API_URL") ?? "https://api.webportal.example";
                var client = new RestClient(url);
                client.Timeout = -1;
                string json_res = "";
                password = System.Uri.EscapeDataString(password);

                var request = new RestRequest("/LogIn/LogInUser?log_id=" + System.Uri.EscapeDataString(user_id) + "&password=" + password, Method.GET);
                string body = "";

                request.AddParameter("application/json", body, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                json_res = response.Content;
                DataTable dt = ld.JsonStringToDataTable(json_res);
                string tk = dt.Rows[0]["TokenValue"].ToString();

                if (tk != "")
                { act_done = true; }                
            }
            catch { act_done = false; }
            return act_done;
        }

        public override void OnBackPressed()
        {
            AlertDialog.Builder ab1 = new AlertDialog.Builder(this, Resource.Style.MyCustomTheme);
            AlertDialog ad1 = ab1.Create();
            ad1.SetTitle("Exit");
            ad1.SetMessage("Are You Sure ?");
            ad1.SetIcon(Resource.Mipmap.icon);
            ad1.SetButton("Yes", (s, ev) => { finish_this(); });
            // No only lets the dialog close, with no further action.
            ad1.SetButton2("No", (s, ev) => { return; });
            // Logout clears the stored credentials and then closes this activity.
            ad1.SetButton3("Logout", (s, ev) => { logout_user(); });
            ad1.Show();
        }

        /// <summary>
        /// Unlike LogActivity's Finish_this there is no FinishAffinity call; the return keeps
        /// Finish from also running once the task is removed.
        /// </summary>
        void finish_this()
        {
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // Calls finishAndRemoveTask()
                FinishAndRemoveTask();
                return;
            }
            Finish();
        }

        void logout_user()
        {
            load_data_from_local ld = new load_data_from_local();
            // Writing empty strings rather than deleting the files makes load_data return empty
            // values on the next start.
            ld.write_data("", "user_id");
            ld.write_data("", "user_password");
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // Calls finishAndRemoveTask()
                FinishAndRemoveTask();
                return;
            }
            Finish();
        }

        public class HybridWebViewClient : WebViewClient
        {
            /// <summary>
            /// Loading each requested URL in the same view and returning true keeps links inside
            /// the WebView instead of passing them to another app.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, string url)
            {
                view.LoadUrl(url);
                return true;
            }
            public override void OnPageStarted(global::Android.Webkit.WebView view, string url, Bitmap favicon)
            {
            }
            public override void OnLoadResource(global::Android.Webkit.WebView view, string url)
            {

            }
            public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
            {
            }
            /// <summary>
            /// Only the base behaviour runs on a load error; this class shows no page or message of
            /// its own.
            /// </summary>
            public override void OnReceivedError(global::Android.Webkit.WebView view,
                [GeneratedEnum] ClientError errorCode, string description, string failingUrl)
            {
                //Network error
                base.OnReceivedError(view, errorCode, description, failingUrl);
            }
        }
    }
}
