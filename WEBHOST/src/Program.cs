/*
 * Runs a self-hosted Web API server at the URL given as the first argument, routing requests under
 * a fixed prefix to controllers until Enter is pressed. Startup failures are logged, not rethrown.
 */
using SBase;
using System;
using System.Web.Http;
using System.Web.Http.SelfHost;


namespace WEBHOST
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                if (args.Length == 0) { Console.WriteLine("No startup url received !"); return; }
                string url = args[0];
                var config = new HttpSelfHostConfiguration(url);
                // Clearing XML media types leaves the other formatters to write responses.
                config.Formatters.XmlFormatter.SupportedMediaTypes.Clear();
                config.MaxReceivedMessageSize = Int32.MaxValue;

                config.Routes.MapHttpRoute(
                    name: "DefaultApiRoute",
                    routeTemplate: "SelreDor/{controller}/{action}/{id}",
                    defaults: new { controller = "WEB", id = RouteParameter.Optional }
                );

                using (HttpSelfHostServer server = new HttpSelfHostServer(config))
                {
                    // Wait makes an open failure throw here, reaching the catch.
                    server.OpenAsync().Wait();
                    Console.WriteLine("Web Server running on " + url + "/SelreDor/WEB/");
                    Console.WriteLine("Press Enter to quit.");
                    // Returning disposes the server, stopping it.
                    Console.ReadLine();
                }
            }
            catch (Exception ex) { Utils.WriteLog(ex, Utils.LogType.ERROR); }
        }
    }
}
