/*
 * Starts MainActivity as soon as it is created, then finishes itself, so it leaves no screen of
 * its own behind.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace BradeTro
{
    [Activity(Label = "@string/app_name"
        , ScreenOrientation = ScreenOrientation.Portrait
        , MainLauncher = true
        , Theme = "@style/AppTheme")]
    public class StartActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
            Finish();
        }
    }
}
