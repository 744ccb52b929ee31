// The phone's stand-in (a console platform for Xamarin.Forms, not a real device):
// the app's start, as MainActivity.LoadApplication(new App()) is on a phone.
// This is the only app-specific file of the host.
namespace Host
{
    public static class Program
    {
        /// <summary>The locale of the phones VelvoTec runs on (Mexico).</summary>
        public const string Locale = "es-MX";

        public static int Main(string[] args) =>
            ConsoleRunner.Run(args, () => new VelvoTec.App(), appName: "VelvoTec", envPrefix: "VELVOTEC", dataDirName: ".velvotec-host", defaultCulture: Locale);
    }
}
