/*
 * Page whose body is built from the CrossPageElement items returned by CreateContent, with an
 * optional background colour and a preferred device orientation.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.Framework.Common.Pages
{
    public interface ICrossPageWithControlContent : ICrossPage, IBaseViewModel
    {
        Color? BackgroundColor { get; }

        /// <summary>
        /// Determines the preferred device orientation.
        /// </summary>
        CrossPreferredDeviceOrientation PreferredOrientation { get; }

        /// <summary>
        /// An IEnumerable lets implementations use an iterator, in which case each enumeration runs
        /// the creation code again.
        /// </summary>
        IEnumerable<CrossPageElement> CreateContent();
    }
}
