// Stand-in for the phone's part, which this machine cannot have: starts BradeTro's MainLauncher activity through the Android
// stand-in, prints the screen, then takes a line at a time: type ID TEXT, click ID, back, dialog BUTTON, link URL.
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace BradeTro.Launcher
{
    static class Program
    {
        static void Main()
        {
            new Activity().StartActivity(typeof(Resource).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            for (string line; Print() && (line = Console.ReadLine()) != null; )
            {
                var words = line.Split(' ', 3);
                var top = Activity.Running.Last();
                switch (words[0])
                {
                    case "type": top.FindViewById<TextView>(IdOf(words[1])).Text = words.Length > 2 ? words[2] : ""; break;
                    case "click": top.FindViewById<View>(IdOf(words[1])).PerformClick(); break;
                    case "back": top.OnBackPressed(); break;
                    case "dialog": AlertDialog.Open.Click(words[1]); break;
                    case "link": top.Views.Values.OfType<WebView>().First().TapLink(words[1]); break;
                }
            }
        }

        static int IdOf(string name) { return (int)typeof(Resource.Id).GetField(name).GetValue(null); }

        // prints the top screen once no progress dialog is open; false when no activity is left
        static bool Print()
        {
            while (AlertDialog.Open is ProgressDialog) Thread.Sleep(20);
            Toast.Shown.ForEach(text => Console.WriteLine("toast: " + text));
            Activity.Opened.ForEach(intent => Console.WriteLine("opened: " + intent.Action + " " + intent.Data));
            Toast.Shown.Clear();
            Activity.Opened.Clear();
            if (Activity.Running.Count == 0)
            {
                Console.WriteLine("(no activity left: the app is closed)");
                return false;
            }
            var top = Activity.Running.Last();
            Console.WriteLine("== " + top.GetType().Name);
            foreach (var field in typeof(Resource.Id).GetFields())
            {
                var view = top.FindViewById<View>((int)field.GetValue(null));
                if (view != null) Console.WriteLine("   " + field.Name + ": " + ((view as TextView)?.Text ?? (view as WebView)?.Url));
            }
            var dialog = AlertDialog.Open;
            if (dialog != null) Console.WriteLine("dialog: " + dialog.Title + " / " + dialog.Message + " [" + string.Join("] [", dialog.Buttons.Keys) + "]");
            return true;
        }
    }
}
