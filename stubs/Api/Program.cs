// Stand-in for the BradeTro web API (https://api.webportal.example), which cannot be had here: only GET /LogIn/LogInUser,
// checking log_id and password against users.txt (a user name and a password on each line).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace BradeTro.Api
{
    public static class Program
    {
        // dotnet run --project stubs/Api -- http://127.0.0.1:5080
        public static void Main(string[] args)
        {
            Start(args[0]);
            Console.WriteLine("BradeTro API stand-in on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string url)
        {
            var users = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "users.txt"));
            var listener = new HttpListener();
            listener.Prefixes.Add(url.TrimEnd('/') + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    var query = context.Request.QueryString;
                    string json = !users.Contains(query["log_id"] + " " + query["password"])
                        ? "[{\"Message\":\"User Name or Password is Wrong\",\"TokenValue\":\"\"}]"
                        : "[{\"Message\":\"Logged In\",\"TokenValue\":\"" + Guid.NewGuid().ToString("N") + "\"}]";
                    if (context.Request.Url.AbsolutePath != "/LogIn/LogInUser") context.Response.StatusCode = 404;
                    else context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(json));
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }
    }
}
