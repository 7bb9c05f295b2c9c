// The phone stand-in's program: starts the app as Android does and takes the screen's commands
// on standard input, printing the screen after each one. Usage: calrolix-phone [settings.json]
using System;

namespace AndroidStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var phone = PhoneScreen.Start(PhoneSettings.Load(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CALROLIX_PHONE")), Console.Out.WriteLine);
            Console.WriteLine(phone.Show());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                if (line.Trim().Length == 0) continue;
                Console.WriteLine(phone.Do(line));
            }
            return 0;
        }
    }
}
