// Stand-in for the Android phone: starts the app as the launcher does and keeps it running until
// Ctrl-C; its screen is the "[screen]" lines the Device prints.
using System;
using System.Threading;

namespace AndroidDevice
{
    public static class Program
    {
        public static int Main()
        {
            var device = new Device();
            using (var stop = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };

                device.Start();
                while (!stop.Wait(200) && device.Crash == null)
                {
                }
                device.Stop();
            }
            return device.Crash == null ? 0 : 1;
        }
    }
}
