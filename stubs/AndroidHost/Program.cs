// The phone stand-in's program: starts the app as Android does and takes the screen's commands
// on standard input, printing the screen after each one and then the prompt "> ".
// Usage: calrolix-phone [settings.json]
using System;

namespace AndroidStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var output = Console.Out;
            var phone = PhoneScreen.Start(PhoneSettings.Load(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CALROLIX_PHONE")), line => { lock (output) output.WriteLine(line); });
            Print(phone.Show());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0) Print(phone.Do(line));
                else Print("");
            }
            return 0;
        }

        private static void Print(string screen)
        {
            lock (Console.Out)
            {
                Console.Out.Write(screen + "> ");
                Console.Out.Flush();
            }
        }
    }
}
