// The phone's stand-in (a console platform for Xamarin.Forms, not a real device):
// a person's hands and eyes. Reads commands from stdin (a terminal or a pipe), acts on the
// Phone, lets the app settle and prints the screen after each command.
using System;
using System.IO;
using Xamarin.Forms;

namespace Host
{
    public static class ConsoleRunner
    {
        const string Help =
@"commands:
  N            tap [N] (press a button, toggle a switch, open a picker, tap a row / menu item / link)
  N text       type text into entry [N] (then Completed), or pick text / number in picker [N], set a time
  back         the phone's back button
  refresh      pull down to refresh the list shown
  tab N        select tab N
  (empty)      show the screen again
  help         this text
  quit         leave (the app goes to sleep and saves its properties)
while a dialog shows, the next input answers it: a button's number or text (for a prompt: the text).";

        public static int Run(string[] args, Func<Application> createApp, string appName, string envPrefix, string dataDirName, string defaultCulture = null)
        {
            string api = Environment.GetEnvironmentVariable(envPrefix + "_API");
            string data = Environment.GetEnvironmentVariable(envPrefix + "_DATA");
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--api" when i + 1 < args.Length:
                        api = args[++i];
                        break;
                    case "--data" when i + 1 < args.Length:
                        data = args[++i];
                        break;
                    case "-h":
                    case "--help":
                        PrintUsage(Console.Out, appName, envPrefix, dataDirName);
                        return 0;
                    default:
                        Console.Error.WriteLine($"unknown argument: {args[i]}");
                        PrintUsage(Console.Error, appName, envPrefix, dataDirName);
                        return 2;
                }
            }
            if (string.IsNullOrWhiteSpace(api))
            {
                PrintUsage(Console.Error, appName, envPrefix, dataDirName);
                return 2;
            }
            if (string.IsNullOrWhiteSpace(data))
                data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), dataDirName);

            if (!string.IsNullOrWhiteSpace(defaultCulture))
                Phone.Culture = new System.Globalization.CultureInfo(defaultCulture);

            Console.WriteLine($"{appName} on the phone stand-in (api {api}, data {Path.GetFullPath(data)}); type help for commands");
            Phone phone;
            try
            {
                phone = Phone.Start(createApp, api, data);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"the app could not start: {ex}");
                return 1;
            }

            bool echo = Console.IsInputRedirected;
            using (phone)
            {
                Show(phone);
                while (true)
                {
                    Console.Write("> ");
                    var line = Console.ReadLine();
                    if (line == null)
                    {
                        Console.WriteLine();
                        break;
                    }
                    if (echo)
                        Console.WriteLine(line);
                    line = line.Trim();
                    if (line == "quit" || line == "exit")
                        break;
                    try
                    {
                        if (!Execute(phone, line))
                            continue;
                    }
                    catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is FormatException)
                    {
                        Console.WriteLine("?? " + ex.Message);
                        continue;
                    }
                    Show(phone);
                }
            }
            return 0;
        }

        /// <summary>Runs one command; false when there is nothing new to show.</summary>
        static bool Execute(Phone phone, string line)
        {
            if (line == "help" || line == "?")
            {
                Console.WriteLine(Help);
                return false;
            }
            if (line.Length == 0)
            {
                phone.Settle();
                return true;
            }

            var space = line.IndexOf(' ');
            var word = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1);
            if (phone.PendingAlert != null)
            {
                if (line == "back")
                    phone.Back();
                else
                    phone.Answer(line);
                return true;
            }

            switch (word)
            {
                case "back":
                    phone.Back();
                    return true;
                case "refresh":
                    phone.Refresh();
                    return true;
                case "tab" when int.TryParse(rest.Trim(), out int tab):
                    phone.Tab(tab);
                    return true;
            }
            if (int.TryParse(word, out int n))
            {
                if (space < 0)
                    phone.Tap(n);
                else
                    phone.Type(n, rest);
                return true;
            }
            throw new ArgumentException($"unknown command \"{line}\" (type help)");
        }

        static void Show(Phone phone)
        {
            Console.WriteLine("----------------------------------------");
            Console.WriteLine(phone.Screen());
        }

        static void PrintUsage(TextWriter writer, string appName, string envPrefix, string dataDirName)
        {
            writer.WriteLine($"usage: dotnet run --project stubs/Host -- --api URL [--data DIR]");
            writer.WriteLine($"  --api URL   the {appName} API base address ({envPrefix}_API works too); required");
            writer.WriteLine($"  --data DIR  where the phone keeps the app's data ({envPrefix}_DATA works too; default ~/{dataDirName})");
            writer.WriteLine();
            writer.WriteLine(Help);
        }
    }
}
