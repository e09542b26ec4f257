/*
 * Marks a class as a layout modifier through the app-construct attribute base, with no settings of
 * its own.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.Framework.Layout
{
    public class LayoutModifierAttribute : AppConstructAttribute
    {
        #region Construction

        public LayoutModifierAttribute()
        {

        }

        #endregion
    }
}
