/*
 * Narrows list item view models to objects that implement IFavorizableObject, and passes the
 * wrapped object straight to the base list item constructor.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Common;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public abstract class FavorizableListItemViewModel<T> : ListItemViewModel<T> where T : IFavorizableObject
    {
        protected FavorizableListItemViewModel(T listItemObject) : base(listItemObject)
        {
        }
    }
}
