using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Pages;

namespace DorvaLin.CrossApp.Core.Pages
{
    /// <summary>
    /// Base of the app's control pages (PIN, password, OAuth and security setup): a page built
    /// from controls that ends with a result.
    /// </summary>
    public abstract class CrossAppControlPage<T> : CrossPage<T>, ICrossAppControlPage
    {
        public virtual ICrossControl DefaultFocusedControl => null;

        public abstract IEnumerable<ICrossControl> CreateContent();

        public virtual void OnShown()
        {
        }
    }
}
