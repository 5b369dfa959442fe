// Stand-in for Android (Mono.Android), which this machine cannot have: only the members that BradeTro calls,
// plus the handles that the launcher and the tests use to see the screen and tap it.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label;
        public ScreenOrientation ScreenOrientation;
        public bool MainLauncher;
        public string Theme;
    }

    public class Activity : Context
    {
        // the running activities, the top one last, and the intents handed to other apps
        public static readonly List<Activity> Running = new List<Activity>();
        public static readonly List<Intent> Opened = new List<Intent>();
        static readonly object ui_thread = new object();
        public readonly Dictionary<int, View> Views = new Dictionary<int, View>();
        public string Title;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void OnBackPressed() { Finish(); }

        /// <summary>
        /// Unlike Android, which creates the new activity later through the system, this stub
        /// builds it at once and runs its OnCreate inside the caller, with a null bundle, before
        /// returning.
        /// </summary>
        public void StartActivity(Type type)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Title = type.GetCustomAttribute<ActivityAttribute>().Label;
            Running.Add(activity);
            activity.OnCreate(null);
        }
        public void StartActivity(Intent intent) { Opened.Add(intent); }
        public void Finish() { Running.Remove(this); }
        public void FinishAndRemoveTask() { Running.Clear(); }
        public void FinishAffinity() { Running.Clear(); }
        /// <summary>
        /// Runs the action at once on the calling thread under one shared lock, whereas Android
        /// posts it to the main thread unless the caller already is that thread.
        /// </summary>
        public void RunOnUiThread(Action action) { lock (ui_thread) action(); }
        public T FindViewById<T>(int id) where T : View { return Views.GetValueOrDefault(id) as T; }

        public void SetContentView(int layoutResID)
        {
            var resource = GetType().Assembly.GetType(GetType().Namespace + ".Resource");
            var layout = resource.GetNestedType("Layout").GetFields().First(f => (int)f.GetValue(null) == layoutResID).Name;
            var ids = resource.GetNestedType("Id");
            XNamespace android = "http://schemas.android.com/apk/res/android";
            foreach (var element in XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", layout + ".xml")).Descendants())
            {
                var id = (string)element.Attribute(android + "id");
                if (id == null) continue;
                var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetTypes().First(t => t.Name == element.Name.LocalName));
                view.Id = (int)ids.GetField(id.Substring(id.IndexOf('/') + 1)).GetValue(null);
                if (view is TextView text_view) text_view.Text = (string)element.Attribute(android + "text") ?? "";
                Views[view.Id] = view;
            }
        }
    }

    public class AlertDialog
    {
        public static AlertDialog Open;
        public string Title, Message;
        public readonly Dictionary<string, EventHandler> Buttons = new Dictionary<string, EventHandler>();

        public class Builder
        {
            /// <summary>
            /// Context and theme are ignored here, whereas Android's builder applies the theme to
            /// the dialog it creates.
            /// </summary>
            public Builder(Context context, int theme) { }
            public AlertDialog Create() { return new AlertDialog(); }
        }
        public void SetTitle(string title) { Title = title; }
        public void SetMessage(string message) { Message = message; }
        public void SetIcon(int iconId) { }
        public void SetButton(string text, EventHandler handler) { Buttons[text] = handler; }
        public void SetButton2(string text, EventHandler handler) { Buttons[text] = handler; }
        public void SetButton3(string text, EventHandler handler) { Buttons[text] = handler; }
        public void Show() { Open = this; }
        public void Click(string button) { Open = null; Buttons[button](this, EventArgs.Empty); }
    }

    public enum ProgressDialogStyle { Spinner }

    public class ProgressDialog : AlertDialog
    {
        public bool Indeterminate;
        public ProgressDialog(Context context, int theme) { }
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public void SetCancelable(bool flag) { }
        public void Cancel() { Open = null; }
    }
}

namespace Android.Content
{
    public class Context { }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public readonly string Action;
        public readonly Android.Net.Uri Data;
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string uriString) { text = uriString; }
        public static Uri Parse(string uriString) { return new Uri(uriString); }
        public override string ToString() { return text; }
    }
}

namespace Android.OS
{
    public class Bundle { }
    public enum BuildVersionCodes { Lollipop = 21, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at API level 34 here, whereas Android reports the level of the device it runs
            /// on.
            /// </summary>
            public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.UpsideDownCake;
        }
    }
}

namespace Android.Runtime
{
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Graphics
{
    public class Bitmap { }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }
}

namespace Java.Net
{
    public class URL { }
}

namespace Android.Views
{
    public class View
    {
        public int Id;
        public event EventHandler Click;
        public void PerformClick() { Click?.Invoke(this, EventArgs.Empty); }
    }
}

namespace Android.Widget
{
    public class TextView : View { public string Text; }
    public class EditText : TextView { }
    public class Button : TextView { }
    public class ImageView : View { }
    public enum ToastLength { Short, Long }

    public class Toast
    {
        public static readonly List<string> Shown = new List<string>();
        readonly string text;
        Toast(string text) { this.text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(text); }
        public void Show() { Shown.Add(text); }
    }
}

namespace Android.Webkit
{
    public enum ClientError { Unknown = -1 }
    public class WebChromeClient { }

    public class WebSettings
    {
        public bool JavaScriptEnabled;
        public bool DomStorageEnabled;
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnLoadResource(WebView view, string url) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
    }

    public class WebView : View
    {
        public readonly WebSettings Settings = new WebSettings();
        public string Url;
        WebViewClient client;
        public void SetWebViewClient(WebViewClient client) { this.client = client; }
        public void SetWebChromeClient(WebChromeClient client) { }
        /// <summary>
        /// Only records the URL: nothing is fetched, and no WebViewClient callback such as
        /// OnPageStarted or OnPageFinished fires, as these would on Android.
        /// </summary>
        public void LoadUrl(string url) { Url = url; }
        // a link tapped in the page: the page's own client may take it, else the WebView loads it
        public void TapLink(string url) { if (client?.ShouldOverrideUrlLoading(this, url) != true) LoadUrl(url); }
    }
}
