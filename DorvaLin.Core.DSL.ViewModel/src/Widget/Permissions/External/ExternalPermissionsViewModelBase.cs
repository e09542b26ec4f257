using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External
{
    /// <summary>
    /// Base view model for external permission entries.
    /// </summary>
    public abstract class ExternalPermissionsViewModelBase : WidgetViewModel
    {
        /// <summary>
        /// The assigned data object.
        /// </summary>
        protected ICoreDataObject CoreDataObject;

        /// <summary>
        /// Updates the content.
        /// </summary>
        /// <param name="allEntries">Map of all permission entries.</param>
        protected abstract void UpdateContent(IReadOnlyCollection<ICoreExternalPermissionEntry> allEntries);

        /// <summary>
        /// The caption of the permission widget.
        /// </summary>
        public string Caption => Strings.ExternalParticipantsCaption;

        /// <summary>
        /// Adds a visibility condition function to the <see cref="VisibilityAggregator"/>.
        /// </summary>
        /// <param name="visibilityFunc">The functionality to determine whether the view model should be visible or not.</param>
        internal IConditionToken AddVisibilityCondition(System.Func<bool> visibilityFunc) =>
            VisibilityAggregator.AddConditionFunc(visibilityFunc, false);

        /// <summary>
        /// Overrides <see cref="IWidgetViewModel.ApplyContext"/> to apply <see cref="ICoreExternalPermissionEntry"/>s.
        /// </summary>
        /// <param name="context">The <see cref="IContext"/>.</param>
        public override async Task ApplyContext(IContext context)
        {
            // When no primary data-object item is in the context, the method returns early, so
            // CoreDataObject keeps its previous value.
            await base.ApplyContext(context);

            // Consume a 'primary' DataObject from context and process it
            if (!context.TryGetPrimary(out IContextItemWithDataObject dataObjectProvider))
            {
                // When not existing skip hiding because no assignment happened

                return;
            }

            if (CoreDataObject != null)
            {
                CoreDataObject.Permissions.External.Changed -= OnExternalPermissionsChanged;
            }

            CoreDataObject = dataObjectProvider.DataObject;

            // A null object or unavailable permissions leave the content and the subscription
            // unset. CoreDataObject is still assigned, so later edits and unload use it.
            if (CoreDataObject == null ||
                !CoreDataObject.Permissions.Available ||
                !CoreDataObject.Permissions.External.Available)
            {
                return;
            }

            UpdateContent(CoreDataObject.Permissions.External.Entries);

            // The handler is subscribed after the first update. Any earlier subscription is removed
            // before a new object is assigned, so OnUnload removes the only one, on the current object.
            CoreDataObject.Permissions.External.Changed += OnExternalPermissionsChanged;
        }

        /// <summary>
        /// Overrides <see cref="WidgetViewModel.OnUnload"/> to unsubscribe events.
        /// </summary>
        public override void OnUnload()
        {
            if (CoreDataObject != null)
            {
                CoreDataObject.Permissions.External.Changed -= OnExternalPermissionsChanged;
            }

            base.OnUnload();
        }

        /// <summary>
        /// Called when the permission entries of the data object change.
        /// </summary>
        /// <param name="sender">The changed permission data.</param>
        /// <param name="eventArgs">Empty <see cref="System.EventArgs"/>.</param>
        private void OnExternalPermissionsChanged(object sender, System.EventArgs eventArgs) =>
            UpdateContent(CoreDataObject.Permissions.External.Entries);
    }
}
