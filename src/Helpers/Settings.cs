/*
 * Each property reads its key through Get and writes through Set, so all values share one store,
 * the application's property dictionary; Application.Current must exist, as it is used with no
 * null check.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelvoTec.Helpers
{
    /// <summary>
    /// The app's settings, kept in the application's properties so that they last across starts.
    /// UrlApi, the server's base address, is provided by the device.
    /// </summary>
    public static class Settings
    {
        public static bool Confirmado
        {
            get => Get("Confirmado", false);
            set => Set("Confirmado", value);
        }

        public static string Token
        {
            get => Get("Token", "");
            set => Set("Token", value);
        }

        public static string User
        {
            get => Get("User", "");
            set => Set("User", value);
        }

        public static string Password
        {
            get => Get("Password", "");
            set => Set("Password", value);
        }

        public static bool PedidosUrgentes
        {
            get => Get("PedidosUrgentes", false);
            set => Set("PedidosUrgentes", value);
        }

        public static int Notificaciones
        {
            get => Get("Notificaciones", 0);
            set => Set("Notificaciones", value);
        }

        public static string UrlApi
        {
            get => Get("UrlApi", "");
            set => Set("UrlApi", value);
        }

        private static T Get<T>(string key, T defaultValue)
        {
            var properties = Application.Current.Properties;
            // A missing key or a stored null gives the default; otherwise the value is converted
            // to T with the invariant culture, e.g. a stored long 3 read as int for
            // Notificaciones.
            return properties.TryGetValue(key, out var value) && value != null
                ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
        }

        private static void Set<T>(string key, T value)
        {
            Application.Current.Properties[key] = value;
            // The save is started but not awaited, so the value is in memory at once while writing
            // to storage finishes later.
            Application.Current.SavePropertiesAsync();
        }
    }
}
