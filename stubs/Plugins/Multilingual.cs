// Stand-in for the Plugin.Multilingual package: only the members this app calls.
// It holds the app's chosen culture, starting at the current UI culture.
using System;
using System.Globalization;
using Plugin.Multilingual.Abstractions;

namespace Plugin.Multilingual.Abstractions
{
    public interface IMultilingual
    {
        CultureInfo CurrentCultureInfo { get; set; }
    }
}

namespace Plugin.Multilingual
{
    public static class CrossMultilingual
    {
        static readonly Lazy<IMultilingual> Instance = new Lazy<IMultilingual>(() => new Multilingual());

        public static IMultilingual Current => Instance.Value;
    }

    sealed class Multilingual : IMultilingual
    {
        CultureInfo _culture = CultureInfo.CurrentUICulture;

        public CultureInfo CurrentCultureInfo
        {
            get => _culture;
            set => _culture = value ?? throw new ArgumentNullException(nameof(value));
        }
    }
}
