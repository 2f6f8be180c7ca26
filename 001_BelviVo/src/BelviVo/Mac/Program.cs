/*
 * Entry point: calls the Eto menu helper first, then builds the app from a new Platform and the
 * command-line arguments and runs it.
 */
using System;
using AppKit;
using Eto.Mac;

namespace BelviVo.Mac
{
    public class Program
    {
        [STAThread]
        public static void Main(string[] a)
        {
            EtoStuffMac.FixEnableMenuItem();

            var app = new QvxApp(new Platform(), a);
            app.Run();
        }
    }
}
