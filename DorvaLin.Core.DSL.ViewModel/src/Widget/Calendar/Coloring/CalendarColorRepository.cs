/*
 * Supplies fixed header and body color pairs for drawing items on a calendar: one default pair,
 * and one pair for each of the nine team entries in the map (current user, seven permission owners
 * and common). Both tables are built once in static readonly fields. Each pair is returned as a
 * DrawableItemColors struct with get-only properties, so callers cannot change the shared values.
 * GetTeamSelectorColor picks a single color from a team's pair for use in a team selector.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Coloring
{
    /// <summary>
    /// Contains various sets of "drawable" colors used when rendering objects on a calendar.
    /// </summary>
    public static class CalendarColorRepository
    {
        #region Private fields

        /// <summary>
        /// Used for calendar items that have no team-specific coloring.
        /// </summary>
        private static readonly DrawableItemColors DefaultColors =
            new DrawableItemColors(Colors.CalendarObjectTypeDefaultHeader, Colors.CalendarObjectTypeDefaultBody);

        /// <summary>
        /// Holds exactly one entry per listed TeamColorEntry value. Any enum value added later must
        /// also be added here, or both lookup methods will throw for it.
        /// </summary>
        private static readonly IDictionary<TeamColorEntry, DrawableItemColors> TeamColorMap =
            new Dictionary<TeamColorEntry, DrawableItemColors>()
            {
                {
                    TeamColorEntry.CurrentUser, new DrawableItemColors(Colors.CalendarTeamColorCurrentUserHeader,
                    Colors.CalendarTeamColorCurrentUserBody)
                },
                {TeamColorEntry.PermissionOwner1, new DrawableItemColors(Colors.CalendarTeamColor1Header,
                    Colors.CalendarTeamColor1Body)},
                {TeamColorEntry.PermissionOwner2, new DrawableItemColors(Colors.CalendarTeamColor2Header,
                    Colors.CalendarTeamColor2Body)},
                {TeamColorEntry.PermissionOwner3, new DrawableItemColors(Colors.CalendarTeamColor3Header,
                    Colors.CalendarTeamColor3Body)},
                {TeamColorEntry.PermissionOwner4, new DrawableItemColors(Colors.CalendarTeamColor4Header,
                    Colors.CalendarTeamColor4Body)},
                {TeamColorEntry.PermissionOwner5, new DrawableItemColors(Colors.CalendarTeamColor5Header,
                    Colors.CalendarTeamColor5Body)},
                {TeamColorEntry.PermissionOwner6, new DrawableItemColors(Colors.CalendarTeamColor6Header,
                    Colors.CalendarTeamColor6Body)},
                {TeamColorEntry.PermissionOwner7, new DrawableItemColors(Colors.CalendarTeamColor7Header,
                    Colors.CalendarTeamColor7Body)},
                {
                    TeamColorEntry.Common, new DrawableItemColors(Colors.CalendarTeamColorCommonHeader,
                    Colors.CalendarTeamColorCommonBody)
                },
            };

        #endregion

        #region Public methods

        public static DrawableItemColors GetDefaultDrawableItemColors()
        {
            return DefaultColors;
        }

        public static DrawableItemColors GetDrawableItemColors(TeamColorEntry teamColorEntry)
        {
            // The indexer throws KeyNotFoundException for a value that is not one of the nine
            // keys; it never falls back to DefaultColors.
            return TeamColorMap[teamColorEntry];
        }

        /// <summary>
        /// Reads the same map, so an unmapped entry throws here too.
        /// </summary>
        public static Color GetTeamSelectorColor(TeamColorEntry teamColorEntry)
        {
            switch (teamColorEntry)
            {
                // The current user is shown with the header color, and every other entry with its
                // body color. For example, PermissionOwner3 yields CalendarTeamColor3Body.
                case TeamColorEntry.CurrentUser:
                    return TeamColorMap[teamColorEntry].HeaderColor;
                default:
                    return TeamColorMap[teamColorEntry].BodyColor;
            }
        }
        #endregion
    }

    /// <summary>
    /// Contains a set of colors used when rendering objects on a calendar.
    /// </summary>
    public struct DrawableItemColors
    {
        public DrawableItemColors(Color headerColor, Color bodyColor)
        {
            HeaderColor = headerColor;
            BodyColor = bodyColor;
        }

        /// <summary>
        /// Declared as a constant; the struct does not apply it to BodyColor itself.
        /// </summary>
        public const double BodyAlpha = 0.9;

        public Color HeaderColor { get; }
        public Color BodyColor { get; }
    }
}
