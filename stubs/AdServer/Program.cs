// Starts the ad server stand-in (see AdServer.cs and README.md, "Ad server stand-in").
//   dotnet run --project stubs/AdServer -- [--port 8780] [--data DIR]
using System;
using System.IO;
using System.Threading;

namespace Stubs.AdServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8780;
            string data = Path.Combine(AppContext.BaseDirectory, "Data");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = Path.GetFullPath(args[i + 1]);
                else { Console.Error.WriteLine("usage: AdServer [--port N] [--data DIR]"); return 2; }
            }
            using (AdServer server = new AdServer(data, port))
            {
                server.Start();
                Console.WriteLine("Ad server stand-in on " + server.BaseUrl + ", data " + data);
                Console.WriteLine("Point the SDK at it: IXDALOR_AD_SERVER=" + server.BaseUrl);
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
