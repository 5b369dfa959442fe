/*
 * Handles sign-in. The login button shows a spinner that cannot be dismissed, waits about a second
 * on a thread-pool thread, then returns to the UI thread to send the typed ID and password as
 * query parameters to LogIn/LogInUser. The reply is parsed by load_data_from_local. A non-empty
 * TokenValue saves both credentials to local files and moves on; otherwise the reply's Message or
 * a connection warning is toasted. Back, from the image button or the system key, ends the task.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using RestSharp;
using System;
using System.Threading;

namespace BradeTro
{
    [Activity(Label = "Log In", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LogActivity : Activity
    {
        private ImageView act_log_img_back_btn_;
        private TextView act_log_txt_title_;
        private EditText act_log_txt_user_name_;
        private EditText act_log_txt_password_;
        private Button act_log_btn_log_;
        private Button act_log_btn_register_;

        /// <summary>
        /// Created on each login click and cancelled at the end of act_log_start; it is null before
        /// the first click.
        /// </summary>
        ProgressDialog progress;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.bradetro_log_activity_layout);

            act_log_img_back_btn_ = FindViewById<ImageView>(Resource.Id.act_log_img_back_btn);
            act_log_img_back_btn_.Click += Act_log_img_back_btn__Click;
            act_log_txt_title_ = FindViewById<TextView>(Resource.Id.act_log_txt_title);
            act_log_txt_title_.Text = this.Title;
            act_log_txt_user_name_ = FindViewById<EditText>(Resource.Id.act_log_txt_user_name);
            act_log_txt_password_ = FindViewById<EditText>(Resource.Id.act_log_txt_password);
            act_log_btn_log_ = FindViewById<Button>(Resource.Id.act_log_btn_log);
            act_log_btn_log_.Click += Act_log_btn_log__Click;
            act_log_btn_register_ = FindViewById<Button>(Resource.Id.act_log_btn_register);
            act_log_btn_register_.Click += Act_log_btn_register__Click;

        }

        private void Act_log_img_back_btn__Click(object sender, EventArgs e)
        { OnBackPressed(); }
        /// <summary>
        /// Reached from both the back image and the system key, and also from a successful login
        /// before the next activity starts.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish_this();
        }
        private void Finish_this()
        {
            // On Lollipop and later the whole task is removed, otherwise only this activity
            // finishes; FinishAffinity then runs in either case, finishing activities below this
            // one in the task that share its affinity.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // Calls finishAndRemoveTask()
                FinishAndRemoveTask();
            }
            else
            {
                Finish();
            }
            FinishAffinity();
        }

        private void Act_log_btn_log__Click(object sender, EventArgs e)
        {
            // SetCancelable(false) means back cannot close the spinner; only the Cancel at the end
            // of act_log_start does.
            progress = new ProgressDialog(this, Resource.Style.MyCustomTheme);
            progress.Indeterminate = true;
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
            progress.SetMessage("Logging In . . .");
            progress.SetCancelable(false);
            progress.Show();

            // The worker only sleeps; the request itself is posted back to the UI thread from
            // act_log.
            ThreadPool.QueueUserWorkItem(o => act_log());

        }

        private void Act_log_btn_register__Click(object sender, EventArgs e)
        {
            // Registration opens in whatever app handles ActionView for the URL, usually a
            // browser.
            StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://webportal.example/Register")));
        }

        void act_log()
        {
            // Keeps the spinner on screen for about a second; the fields are read afterwards
            // inside RunOnUiThread, where view access belongs.
            Thread.Sleep(1000);
            RunOnUiThread(() =>
            {
                act_log_start(act_log_txt_user_name_.Text.Trim(), act_log_txt_password_.Text);
            });
        }

        void act_log_start(string member_id, string password)
        {
            load_data_from_local ld = new load_data_from_local();

            string msg = "";
            string token = "";
            try
            {
                string json_res = "";

                // Any client or transport exception is swallowed here, leaving json_res empty; the
                // column lookups below then throw, and the outer catch reports a connection
                // problem.
                try
                {
                    string url = System.Environment.GetEnvironmentVariable("BRADETRO_API_URL") ?? "https://api.webportal.example";
                    var client = new RestClient(url);
                    client.Timeout = -1;
                    // The parameter is overwritten with its escaped form, which is why the
                    // password saved below is read again from the field.
                    password = Uri.EscapeDataString(password);
                    var request = new RestRequest("/LogIn/LogInUser?log_id=" + Uri.EscapeDataString(member_id) + "&password=" + password, Method.GET);
                    string body = "";

                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                    IRestResponse response = client.Execute(request);
                    json_res = response.Content;
                }
                catch { }

                // Only the first row is read; for an empty reply the table has no Message column,
                // so the indexer throws into the outer catch.
                var dt = ld.JsonStringToDataTable(json_res);
                msg = dt.Rows[0]["Message"].ToString();
                token = dt.Rows[0]["TokenValue"].ToString();

                // Any non-empty token counts as success; the token value itself is not kept.
                if (token != "")
                {
                    ld.write_data(member_id, "user_id");
                    ld.write_data(act_log_txt_password_.Text, "user_password");
                    OnBackPressed();
                    StartActivity(typeof(StartActivity));
                    // Cleared so that a successful login shows no toast; on failure the server's
                    // Message is toasted instead.
                    msg = "";
                }

            }
            catch (Exception)
            {
                msg = "Please Check your internet connection";
            }
            if (msg.Trim() != "")
            { Toast.MakeText(this, msg, ToastLength.Short).Show(); }
            // Reached on every path, because the success branch and the outer catch both fall
            // through to it.
            progress.Cancel();
        }

    }
}
