// Stand-in for the VelvoTec app's REST server (no real server behind it): the "mail" the real
// server would send is printed to the console so a person can read the password or code there.
namespace VelvoTec.Api;

public static class Mail
{
    private static readonly object ConsoleLock = new();

    public static void Send(string correo, string subject, params string[] lines)
    {
        lock (ConsoleLock)
        {
            Console.WriteLine($"MAIL to {correo}: {subject}");
            foreach (var line in lines)
                Console.WriteLine(line);
            Console.WriteLine();
        }
    }

    public static void Log(string line)
    {
        lock (ConsoleLock)
            Console.WriteLine(line);
    }
}
