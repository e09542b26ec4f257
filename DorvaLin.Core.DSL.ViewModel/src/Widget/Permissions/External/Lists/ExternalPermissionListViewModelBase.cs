/*
 * Base for widgets that list a data object's external permissions. LoadInitialAsync keeps the
 * primary context's data object only if its permissions and external permissions are both
 * available. ApplyContext then passes the current entries to the subclass's UpdateContent and
 * subscribes to the Changed event, whose handler passes the entries again. OnUnload removes that
 * subscription. LoadInitialAsync has to run before ApplyContext, because without a stored data
 * object no content is ever loaded.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists
{
    public abstract class ExternalPermissionListViewModelBase : WidgetViewModel
    {
        /// <summary>
        /// Stays null when the context has no data object or its permissions are unavailable; every
        /// later step checks for that.
        /// </summary>
        protected       ICoreDataObject CoreDataObject;

        public string Caption => Strings.PermissionExternalGroupCaption;

        /// <summary>
        /// Returns the token so a subclass can re-evaluate visibility after its data changes.
        /// </summary>
        internal IConditionToken AddVisibilityCondition(Func<bool> visibilityFunc)
        {
            return VisibilityAggregator.AddConditionFunc(visibilityFunc, false);
        }

        public override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context);

            if (context.TryGetPrimary<IContextItemWithDataObject>(out var dataContext))
            {
                var dataObject = dataContext.DataObject;

                if (dataObject != null && dataObject.Permissions.Available &&
                    dataObject.Permissions.External.Available)
                {
                    CoreDataObject = dataObject;
                }
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            if (CoreDataObject != null)
            {
                UpdateContent(CoreDataObject.Permissions.External.Entries);
                CoreDataObject.Permissions.External.Changed += OnExternalPermissionsChanged;
            }
        }

        protected abstract void UpdateContent(IReadOnlyCollection<ICoreExternalPermissionEntry> allEntries);

        private void OnExternalPermissionsChanged(object sender, EventArgs eventArgs)
        {
            // Passes the whole current entry collection, so each subclass rebuilds its content
            // rather than applying deltas.
            UpdateContent(CoreDataObject.Permissions.External.Entries);
        }

        public override void OnUnload()
        {
            if (CoreDataObject != null)
            {
                // Detaching stops the data object's event from keeping this widget alive and
                // calling UpdateContent after unload.
                CoreDataObject.Permissions.External.Changed -= OnExternalPermissionsChanged;
            }

            base.OnUnload();
        }
    }
}
