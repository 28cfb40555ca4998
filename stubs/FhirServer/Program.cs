// Stand-in for the regional FHIR STU3 server: command-line start.
// Usage: FhirServer.exe <port> [seedFolder]   (listens on http://127.0.0.1:<port>/ only)
//        FhirServer.exe lotti <port> <data file>   the lot-stock service stand-in instead (LotServer.cs, data e.g. lotti.json)
using System;
using System.Threading;

namespace Stubs.Fhir
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length == 3 && args[0] == "lotti" && int.TryParse(args[1], out port))
            {
                var lots = new LotServer(port, args[2]);
                lots.Start();
                Console.WriteLine("Lot-stock stand-in listening on " + lots.BaseUrl + lots.Path.TrimStart('/') + " (" + lots.Count + " lots); Ctrl+C to stop");
                var stopLots = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopLots.Set(); };
                stopLots.WaitOne();
                lots.Stop();
                return 0;
            }
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: FhirServer.exe <port> [seedFolder] | FhirServer.exe lotti <port> <data file>");
                return 2;
            }
            var server = new FhirServer(port, args.Length > 1 ? args[1] : null);
            server.Start();
            Console.WriteLine("FHIR STU3 stand-in listening on " + server.BaseUrl + " (" + server.Count + " seeded resources); Ctrl+C to stop");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
