using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using VelvoTec.Api;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelvoTec.Tests
{
    /// <summary>
    /// The app on the phone stand-in against a fresh server stand-in, both started for one test.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        public const string Correo = "proveedor@velvotec.example";
        public const string Clave = "Velvo2026";
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

        readonly WebApplication _api;
        readonly string _dataDir = Directory.CreateTempSubdirectory("velvotec-test").FullName;

        public Phone Phone { get; private set; }
        public ApiState State { get; }

        public Harness(bool signedIn = false)
        {
            _api = ApiServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _api.StartAsync().GetAwaiter().GetResult();
            State = _api.Services.GetRequiredService<ApiState>();
            Phone.Culture = new CultureInfo(Host.Program.Locale);
            Restart();
            if (signedIn)
                SignIn(Correo, Clave);
        }

        public string Url => _api.Urls.First();

        /// <summary>Starts the app again on the same phone, as after closing it.</summary>
        public void Restart()
        {
            Phone?.Dispose();
            Phone = Phone.Start(() => new VelvoTec.App(), Url, _dataDir);
        }

        public void SignIn(string correo, string clave)
        {
            Phone.TypeInto("Correo electrónico", correo);
            Phone.TypeInto("Contraseña", clave);
            Phone.TapText("(Iniciar sesión)");
            Assert.Contains("tab 1: Solicitudes", Screen);
        }

        public string Screen => Phone.Screen();

        /// <summary>Waits for the next alert or action sheet, checks its text and answers it.</summary>
        public Alert Expect(string text, string answer)
        {
            Assert.True(Phone.WaitFor(() => Phone.PendingAlert != null, Wait), "no alert; screen:\n" + Screen);
            var alert = Phone.PendingAlert;
            Assert.Contains(text, alert.ToString());
            Phone.Answer(answer);
            return alert;
        }

        public void Until(string text)
        {
            Assert.True(Phone.WaitFor(() => Phone.Screen().Contains(text), Wait), $"'{text}' never showed:\n" + Screen);
        }

        /// <summary>
        /// The number of the first numbered line at or after the first line that holds text,
        /// or before it when before is set.
        /// </summary>
        public int Number(string text, bool before = false)
        {
            var lines = Screen.Split('\n').ToList();
            int at = lines.FindIndex(l => l.Contains(text));
            Assert.True(at >= 0, $"'{text}' is not on the screen:\n" + Screen);
            var numbered = before
                ? lines.Take(at).LastOrDefault(l => l.TrimStart().StartsWith("["))
                : lines.Skip(at).FirstOrDefault(l => l.TrimStart().StartsWith("["));
            return int.Parse(numbered.TrimStart().Substring(1).Split(']')[0]);
        }

        /// <summary>Opens the tab's upcoming or finished service and picks from its sheet.</summary>
        public void AbrirServicio(string id, string opcion = null)
        {
            Phone.Tab(2);
            Until(id + " |");
            Phone.TapText(id + " |");
            if (opcion != null)
                Expect("Más opciones", opcion);
        }

        public Account Cuenta(string correo = Correo)
        {
            lock (State.Sync)
                return State.Accounts.Single(a => a.Correo == correo);
        }

        public void Dispose()
        {
            Phone?.Dispose();
            _api.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(_dataDir, true);
        }
    }
}
