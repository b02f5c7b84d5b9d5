/*
 * Sorts Importance values with the most severe first. Each value gets a rank, and ranks are
 * compared in reverse.
 */
using System.Collections.Generic;

namespace Nordeno.UI.VisualComponents.Controls
{
    public static class Comparers
    {
        /// <summary>
        /// Orders statuses from the most severe to the least.
        /// </summary>
        public static IComparer<Importance> Importance { get; } = Comparer<Controls.Importance>.Create((a, b) => Severity(b).CompareTo(Severity(a)));

        /// <summary>
        /// Normal and Info share rank 1, so they sort as equal. Any unlisted value ranks 0 and goes
        /// last. For example, Warning (3) sorts before Unknown (2).
        /// </summary>
        private static int Severity(Importance importance)
        {
            switch (importance)
            {
                case Controls.Importance.Error: return 4;
                case Controls.Importance.Warning: return 3;
                case Controls.Importance.Unknown: return 2;
                case Controls.Importance.Normal:
                case Controls.Importance.Info: return 1;
                default: return 0;
            }
        }
    }
}
