// Stand-in for the Xam.Plugin.VersionTracking package: only the members this app calls.
// CurrentVersion is the version of the assembly that defines the running Application type.
using System;
using Plugin.VersionTracking.Abstractions;

namespace Plugin.VersionTracking.Abstractions
{
    public interface IVersionTracking
    {
        string CurrentVersion { get; }
    }
}

namespace Plugin.VersionTracking
{
    public static class CrossVersionTracking
    {
        static readonly Lazy<IVersionTracking> Instance = new Lazy<IVersionTracking>(() => new AssemblyVersionTracking());

        public static IVersionTracking Current => Instance.Value;
    }

    sealed class AssemblyVersionTracking : IVersionTracking
    {
        public string CurrentVersion
        {
            get
            {
                var version = Xamarin.Forms.Application.Current?.GetType().Assembly.GetName().Version;
                if (version == null)
                    return "0.0.0";
                return $"{version.Major}.{version.Minor}.{Math.Max(version.Build, 0)}";
            }
        }
    }
}
