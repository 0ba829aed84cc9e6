// Starts the stand-ins for TWS (127.0.0.1:7497) and the web app (http://127.0.0.1:8000/), each
// serving the data file beside it, until the process is stopped.
using System;
using System.IO;
using System.Threading;
using StandIns;

new TwsStandIn(Path.Combine(AppContext.BaseDirectory, "account.json")).Start(7497);
new WebAppStandIn(Path.Combine(AppContext.BaseDirectory, "webapp.json")).Start("http://127.0.0.1:8000/");
Console.WriteLine("TWS stand-in on 127.0.0.1:7497, web app stand-in on http://127.0.0.1:8000/; Ctrl+C stops them.");
Thread.Sleep(Timeout.Infinite);
