using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Rank badges: one per band of ten levels (0-9, 10-19, ...); the last band holds every level
    /// above it.
    /// </summary>
    public static class CommonTools
    {
        private const int LEVELS_PER_BADGE = 10;
        private const int BADGE_COUNT = 5;

        private static int Band(int level)
        {
            return Mathf.Clamp(level / LEVELS_PER_BADGE, 0, BADGE_COUNT - 1);
        }

        /// <summary>The band's badge icon name, with the suffix of the icon's variant.</summary>
        public static string GetBadgeIcon(int level, string suffix)
        {
            return string.Format("badge_{0:D2}{1}", Band(level), suffix);
        }

        /// <summary>The band's rank name (text key "bdg" and the band's three digits).</summary>
        public static string GetBadgeLang(int level)
        {
            return Localization2.GetLang(string.Format("bdg{0:D3}", Band(level)));
        }
    }
}
