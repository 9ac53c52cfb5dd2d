// Starts the stand-in for the HomeMatic central unit: CcuStandIn.exe PORT
using System;
using System.IO;
using System.Threading;

namespace Stubs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8181;
            var standIn = new CcuStandIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ccu.xml"), Console.Out);
            standIn.Start(port);
            Console.WriteLine("CCU stand-in serving " + standIn.Url + "addons/xmlapi/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
