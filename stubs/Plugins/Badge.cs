// Stand-in for the Xam.Plugin.Badge package: only the members this app calls.
// There is no app icon here; the badge is a count that ClearBadge resets to zero.
using System;
using Plugin.Badge.Abstractions;

namespace Plugin.Badge.Abstractions
{
    public interface IBadge
    {
        void ClearBadge();
    }
}

namespace Plugin.Badge
{
    public static class CrossBadge
    {
        static readonly Lazy<IBadge> Instance = new Lazy<IBadge>(() => new CountBadge());

        public static IBadge Current => Instance.Value;
    }

    sealed class CountBadge : IBadge
    {
        int _count;

        public int Count => _count;

        public void ClearBadge() => _count = 0;
    }
}
