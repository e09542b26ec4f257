/*
 * Holds the caption, guid, object type name and sort order of a view, copied from a view object by
 * SetSourceView. Both load methods return an already completed task and fetch nothing, so these
 * properties only hold what was set from outside.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    public class ViewObjectContextItem : ContextItem
    {
        #region Public Properties

        public string Caption { get; set; }
        public GUID ViewGuid { get; set; }
        public ObjectTypeName ObjectTypeName { get; set; }
        public IReadOnlyList<IQueryOrdering> SortOrder { get; set; }

        #endregion

        #region Public Methods

        public void SetSourceView(ICoreViewObject coreViewObject)
        {
            Caption = coreViewObject.ViewName;
            ViewGuid = coreViewObject.GGUID;
            ObjectTypeName = coreViewObject.ObjectTypeName;
            // SortOrder is null when the view has no data.
            SortOrder = coreViewObject.Data?.SortOrder;
        }

        #endregion

        #region Override Members

        /// <summary>
        /// Finishes immediately. No data is loaded for this item.
        /// </summary>
        protected override Task LoadInitialAsync()
        {
            return Task.FromResult(true);
        }

        public override Task LoadAsync()
        {
            return Task.FromResult(true);
        }

        #endregion
    }
}
