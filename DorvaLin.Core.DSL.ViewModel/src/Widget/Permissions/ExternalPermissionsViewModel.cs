/*
 * Widget that lists the external participants of the primary data object's SyncPermission. These
 * are the sync permission owners whose Guid does not appear as a right owner in the object's
 * permission collection. Each ApplyContext clears the list and rebuilds it, sorted by
 * ExternalPermissionItemViewModel.CompareTo. Visibility requires the list to have entries and
 * depends on any conditions added through SetVisibilityCondition.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class ExternalPermissionsViewModel : WidgetViewModel<IBaseWidgetDefinition>
    {
        public string Caption => Strings.ExternalParticipantsCaption;
        public ObservableCollection<ExternalPermissionItemViewModel> Items { get; } = new ObservableCollection<ExternalPermissionItemViewModel>();
        private bool HasItems => Items.Count > 0;

        public override bool Visibility {
            // The widget is visible only when the base agrees and there is at least one item.
            // Setting true while the list is empty stores false in the base.
            get { return base.Visibility && HasItems; }
            set { base.Visibility = value && HasItems; }
        }

        public override async Task ApplyContext(IContext context) {
            await base.ApplyContext(context);

            if (!context.TryGetPrimary(out DataObjectContextItem dataObjectContextItem)) {
                // A context with no primary data object item leads to a null dataObject and
                // syncPermission, so Items stays empty.
                dataObjectContextItem = null;
            }

            IDataObject dataObject = dataObjectContextItem?.DataObject.WrappedDataObject;
            SyncPermission syncPermission = dataObject?.SyncPermission;
            // Clearing before the null check means that a context without sync permission also
            // removes the items left from the previous context.
            Items.Clear();

            if (syncPermission != null) {
                InitializeItems(syncPermission, dataObject.Permissions);
            }
        }

        private void InitializeItems(SyncPermission syncPermission, PermissionCollection permissions) {
            if (syncPermission?.SyncPermissionOwner == null) {
                return;
            }

            // Contains scans the list once for each owner, so the work grows with owners times
            // permissions.
            var permissionOwnerGuids = permissions.Select(permission => permission.RightOwnerGguid).ToList();
            var itemList = syncPermission.SyncPermissionOwner
                .Where(syncPermissionOwner => !permissionOwnerGuids.Contains(syncPermissionOwner.Guid))
                .Select(syncPermissionOwner => new ExternalPermissionItemViewModel(syncPermissionOwner))
                .ToList();

            // Sorting before AddRange means the collection receives the items already in order.
            itemList.Sort();
            Items.AddRange(itemList);
        }

        public void SetVisibilityCondition(System.Func<bool> visibilityFunc) {
            // Each call adds another condition to the aggregator; this class never removes one.
            VisibilityAggregator.AddConditionFunc(visibilityFunc);
        }
    }
}
