/*
 * Resolves view icons from two parameters, the object type first and the view kind second. Local
 * names come from the Classic or Duotone subclass, where a matching view kind takes precedence
 * over the object type. The shared remote path uses the object type definition from the
 * repository. A remote icon is offered only for view kinds that have no local icon of their own,
 * and only when the definition carries a view icon hash. LoadRemoteIconAsync then fetches that
 * object type's view icon from the backend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.Backend;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Resource.IconResolvers {
    public abstract class ViewIconResolver : IconResolver {
        /// <summary>
        /// Looked up in GetRemoteIconDescription to read the definition's view icon hash.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        protected ViewIconResolver(IObjectTypeDefinitionRepository objectTypeDefinitionRepository) {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public override SpecialIconImageDelegate GetSpecialImageDelegate(Framework.Common.Resources.Icons.CrossIcon icon) => null;

        public override (bool IsRemoteIconAvailable, string IconCacheKey) GetRemoteIconDescription(Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize) {
            var objectType = icon.GetParameterOrDefault(0);
            // No remote icon is offered in any of three cases: the view kind has its own icon, the
            // repository does not know the object type, or the definition has no icons or no view
            // icon hash.
            if (!CanUseDefaultViewIcon(icon) || !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var objectTypeDefinition) || objectTypeDefinition.Icons?.ViewIconHash == null)
                return (false, null);

            // Because the key is built from the hash, a new hash yields a new key. For example,
            // hash "ab12" at size 32 gives "view_ab12_32.png".
            var fileName = $@"view_{objectTypeDefinition.Icons.ViewIconHash}_{iconPixelSize}.png";
            return (true, fileName);
        }

        public override async Task<Stream> LoadRemoteIconAsync(IBackend backend, Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize) {
            var objectType = icon.GetParameterOrDefault(0);
            // The view kind is not passed on, so every allowed kind of one object type loads the
            // same image.
            var iconInformation = await backend.GetObjectTypeIcon(ObjectTypeIconType.View, objectType, null, iconPixelSize, iconPixelSize);
            return iconInformation.Stream;
        }

        /// <summary>
        /// Rejects only Map, History and FavoriteList, which are the keys of the subclasses'
        /// view-kind tables. An empty kind, List or any other kind is accepted.
        /// </summary>
        private bool CanUseDefaultViewIcon(Framework.Common.Resources.Icons.CrossIcon icon) {
            var viewKind = icon.GetParameterOrDefault(1);
            if (string.IsNullOrEmpty(viewKind) || string.Equals(viewKind, ViewKinds.List, StringComparison.OrdinalIgnoreCase))
                return true;

            if (string.Equals(viewKind, ViewKinds.Map, StringComparison.OrdinalIgnoreCase) || string.Equals(viewKind, ViewKinds.History, StringComparison.OrdinalIgnoreCase) || string.Equals(viewKind, ViewKinds.FavoriteList, StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }

        public class ViewClassicIconResolver : ViewIconResolver {
            /// <summary>
            /// Maps object types to local icons. "VOUCHER" and the receipt type share one icon, as
            /// do products and product groups.
            /// </summary>
            private readonly IDictionary<string, string> _resourceNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                {ObjectTypeNames.Address, @"view_icon_address"},
                {ObjectTypeNames.Appointment, @"view_icon_appointment"},
                {ObjectTypeNames.Document, @"view_icon_document"},
                {ObjectTypeNames.Todo, @"view_icon_todo"},
                {ObjectTypeNames.Task, @"view_icon_task"},
                {ObjectTypeNames.Project, @"view_icon_project"},
                {ObjectTypeNames.PhoneCall, @"view_icon_phonecall"},
                {ObjectTypeNames.Opportunity, @"view_icon_opportunities"},
                {@"VOUCHER", @"view_icon_receipt"},
                {ObjectTypeNames.Receipt, @"view_icon_receipt"},
                {ObjectTypeNames.EMail, @"view_icon_email"},
                {ObjectTypeNames.Questionnaire, @"view_icon_survey"},
                {ObjectTypeNames.Product, @"view_icon_product"},
                {ObjectTypeNames.ProductGroup, @"view_icon_product"},
                {ObjectTypeNames.ProductUsage, @"view_icon_productusage"},
                {ObjectTypeNames.ServiceAgreement, @"view_icon_serviceagreement"},
                {ObjectTypeNames.TimeRecord, @"view_icon_timerecording"},
                {ObjectTypeNames.Expenses, @"view_icon_expenses"},
                {ObjectTypeNames.EmailDistributionList, @"view_icon_distributionlist"},
            };

            private readonly IDictionary<string, string> _subTypeResourceNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                {ViewKinds.Map, @"view_icon_maps"},
                {ViewKinds.History, @"view_icon_history"},
                {ViewKinds.FavoriteList, @"view_icon_offline_marked"}
            };

            public ViewClassicIconResolver(IObjectTypeDefinitionRepository objectTypeDefinitionRepository) : base(objectTypeDefinitionRepository) { }

            public override string FallbackResourceName => @"item_icon_unknown";

            public override (string ResourceName, bool IsFallback) GetResourceIconDescription(Framework.Common.Resources.Icons.CrossIcon icon) {
                var objectType = icon.GetParameterOrDefault(0);
                var viewKind = icon.GetParameterOrDefault(1);
                // A known view kind takes precedence, so a History view of addresses shows the
                // history icon rather than the address icon.
                if (!string.IsNullOrEmpty(viewKind) && _subTypeResourceNames.TryGetValue(viewKind, out var resourceNameFromSubTypes))
                    return (resourceNameFromSubTypes, false);

                // Unknown object types fall back with IsFallback set, which lets the base logic
                // try the remote view icon.
                return _resourceNames.TryGetValue(objectType, out var resourceName) ? (resourceName, false) : (FallbackResourceName, true);
            }
        }

        public class ViewDuotoneIconResolver : ViewIconResolver {
            private readonly IDictionary<string, string> _subTypeResourceNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                {ViewKinds.Map, @"view_icon_maps_duotone"},
                {ViewKinds.History, @"view_icon_history_duotone"},
                {ViewKinds.FavoriteList, @"view_icon_offline_marked_duotone"}
            };

            public ViewDuotoneIconResolver(IObjectTypeDefinitionRepository objectTypeDefinitionRepository) : base(objectTypeDefinitionRepository) { }

            public override string FallbackResourceName => @"view_icon_unknown_duotone";

            /// <summary>
            /// Has no per-object-type table, so every view outside the three special kinds reports
            /// the fallback. When downloading is supported, those views go to the remote path.
            /// </summary>
            public override (string ResourceName, bool IsFallback) GetResourceIconDescription(Framework.Common.Resources.Icons.CrossIcon icon) {
                var viewKind = icon.GetParameterOrDefault(1);
                if (!string.IsNullOrEmpty(viewKind) && _subTypeResourceNames.TryGetValue(viewKind, out var resourceNameFromSubTypes))
                    return (resourceNameFromSubTypes, false);

                return (FallbackResourceName, true);
            }
        }
    }
}
