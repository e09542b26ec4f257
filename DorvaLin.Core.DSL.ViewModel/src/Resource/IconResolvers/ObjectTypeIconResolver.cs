using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Caching;
using VelreRa.Collection;
using LorleRix.DomainEntity;
using LorleRix.Backend;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Resource.IconResolvers {
    /// <summary>
    /// Object type icons come from bundled images per type and subtype, or from a server icon
    /// identified by the type's record icon hash.
    /// </summary>
    public abstract class ObjectTypeIconResolver : IconResolver {
        private readonly TwoLevelKeyDictionary<string, string, bool> _blacklistedSubTypes;
        /// <summary>
        /// Supplies the type definitions whose record icon hash decides remote availability and
        /// goes into the cache key.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        protected ObjectTypeIconResolver(IObjectTypeDefinitionRepository objectTypeDefinitionRepository) {
            // Both key levels ignore case, so a subtype "a" is excluded just like "A".
            _blacklistedSubTypes = new TwoLevelKeyDictionary<string, string, bool>(
                keyEqualityComparer1: StringComparerEx.CachedOrdinalIgnoreCase,
                keyEqualityComparer2: StringComparerEx.CachedOrdinalIgnoreCase) {
                    [ObjectTypeNames.Todo, @"A"] = true,
                    [ObjectTypeNames.Todo, @"B"] = true,
                    [ObjectTypeNames.Todo, @"C"] = true
                };
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        /// <summary>
        /// Object type icons offer no special-image delegate in either style.
        /// </summary>
        public override SpecialIconImageDelegate GetSpecialImageDelegate(Framework.Common.Resources.Icons.CrossIcon icon) => null;

        /// <summary>
        /// Returns either (true, file name), where the file name serves as the cache key, or
        /// (false, null) when no server icon applies.
        /// </summary>
        public override (bool IsRemoteIconAvailable, string IconCacheKey) GetRemoteIconDescription(Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize) {
            // The null-or-empty checks below treat a missing type or subtype parameter the same as
            // an empty one.
            var objectType = icon.GetParameterOrDefault(0);
            var subType = icon.GetParameterOrDefault(1);
            // The exclusion list is checked first, so these subtypes never reach the definition
            // lookup even when a hash exists.
            if (!string.IsNullOrEmpty(subType) && _blacklistedSubTypes.TryGetValue(objectType, subType, out var _))
                return (false, null);

            // A remote icon needs a known type definition with a record icon hash; the hash in the
            // key makes a changed server icon get a new cache entry.
            if (string.IsNullOrEmpty(objectType)
                || !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var objectTypeDefinition)
                || objectTypeDefinition.Icons?.RecordIconHash == null)
                return (false, null);

            // Example: hash "ab12" at 32 pixels gives "type_ab12_32.png", or
            // "type_ab12_ticket_32.png" with subtype "ticket".
            var fileName = string.IsNullOrEmpty(subType) ? $@"type_{objectTypeDefinition.Icons.RecordIconHash}_{iconPixelSize}.png" : $@"type_{objectTypeDefinition.Icons.RecordIconHash}_{subType}_{iconPixelSize}.png";
            // The same type, subtype and size always produce the same key, so repeated requests
            // hit one cache entry until the hash changes.
            return (true, fileName);
        }

        /// <summary>
        /// Makes no availability or exclusion check of its own and relies on
        /// GetRemoteIconDescription having returned true for this icon first.
        /// </summary>
        public override async Task<Stream> LoadRemoteIconAsync(IBackend backend, Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize) {
            var objectType = icon.GetParameterOrDefault(0);
            var subType = icon.GetParameterOrDefault(1);
            // Requests a record icon for the type and subtype with iconPixelSize as both width and
            // height, so the icon is always square.
            var iconInformation = await backend.GetObjectTypeIcon(ObjectTypeIconType.Record, objectType, subType, iconPixelSize, iconPixelSize);
            // Only the stream is passed on; any other information in the backend result is
            // dropped.
            return iconInformation.Stream;
        }

        /// <summary>
        /// Classic style has bundled images for most object types and some subtypes.
        /// </summary>
        public class ObjectTypeClassicIconResolver : ObjectTypeIconResolver {
            /// <summary>
            /// Maps an object type to its bundled image, used when no subtype entry matches.
            /// </summary>
            private readonly IDictionary<string, string> _resourceNames;
            /// <summary>
            /// Maps a type and subtype pair to a more specific image, checked before the type map.
            /// </summary>
            private readonly TwoLevelKeyDictionary<string, string, string> _subTypeResourceNames;

            public ObjectTypeClassicIconResolver(IObjectTypeDefinitionRepository objectTypeDefinitionRepository) : base(objectTypeDefinitionRepository) {
                // VOUCHER and Receipt share one image, so both names show the same icon.
                _resourceNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                    {ObjectTypeNames.Address, @"item_icon_address_person"},
                    {ObjectTypeNames.Appointment, @"item_icon_appointment"},
                    {ObjectTypeNames.Report, @"item_icon_gwreport"},
                    {ObjectTypeNames.Document, @"item_icon_document"},
                    {ObjectTypeNames.Todo, @"item_icon_todo"},
                    {ObjectTypeNames.Task, @"item_icon_task"},
                    {ObjectTypeNames.Project, @"item_icon_project"},
                    {ObjectTypeNames.PhoneCall, @"item_icon_phonecall"},
                    {ObjectTypeNames.Opportunity, @"item_icon_opportunities"},
                    {@"VOUCHER", @"item_icon_receipt"},
                    {ObjectTypeNames.Receipt, @"item_icon_receipt"},
                    {ObjectTypeNames.Holiday, @"item_icon_holiday"},
                    {ObjectTypeNames.EMail, @"item_icon_email"},
                    {ObjectTypeNames.Questionnaire, @"item_icon_survey"},
                    {ObjectTypeNames.Product, @"item_icon_product"},
                    {ObjectTypeNames.ProductGroup, @"item_icon_productgroup"},
                    {ObjectTypeNames.ProductUsage, @"item_icon_productusage"},
                    {ObjectTypeNames.ServiceAgreement, @"item_icon_serviceagreement"},
                    {ObjectTypeNames.TimeRecord, @"item_icon_timerecording"},
                    {ObjectTypeNames.Expenses, @"item_icon_expenses"},
                    {ObjectTypeNames.EmailDistributionList, @"item_icon_distributionlist"}
                };
                // Subtype entries take priority over the type entry, e.g. an address of subtype
                // company shows the company image, not the person one.
                _subTypeResourceNames = new TwoLevelKeyDictionary<string, string, string>(
                    StringComparerEx.CachedOrdinalIgnoreCase,
                    StringComparerEx.CachedOrdinalIgnoreCase) {
                        [ObjectTypeNames.Address, @"singlecontact"] = @"item_icon_address_person",
                        [ObjectTypeNames.Address, @"company"] = @"item_icon_address_company",
                        [ObjectTypeNames.Address, @"contactperson"] = @"item_icon_address_contact_person",
                        [ObjectTypeNames.Document, @"url"] = @"item_icon_document_type_url",
                        [ObjectTypeNames.EMail, @"attachment"] = @"item_icon_email_attachment",
                        [ObjectTypeNames.Task, @"ticket"] = @"item_icon_ticket",
                        [ObjectTypeNames.Task, @"milestone"] = @"item_icon_task_milestone",
                        [ObjectTypeNames.Todo, @"A"] = @"item_icon_todo_priority_a",
                        [ObjectTypeNames.Todo, @"B"] = @"item_icon_todo_priority_b",
                        [ObjectTypeNames.Todo, @"C"] = @"item_icon_todo_priority_c"
                    };
            }

            /// <summary>
            /// Returned with IsFallback true whenever the object type is in neither table.
            /// </summary>
            public override string FallbackResourceName => @"item_icon_unknown";

            /// <summary>
            /// Lookup order is the subtype table, then the type table, then the fallback. Example:
            /// Address with subtype "company" gives ("item_icon_address_company", false); Address
            /// with subtype "branch" gives ("item_icon_address_person", false); an unlisted type
            /// gives ("item_icon_unknown", true).
            /// </summary>
            public override (string ResourceName, bool IsFallback) GetResourceIconDescription(Framework.Common.Resources.Icons.CrossIcon icon) {
                var objectType = icon.GetParameterOrDefault(0);
                var subType = icon.GetParameterOrDefault(1);
                // An empty subtype skips the pair lookup entirely and goes straight to the type
                // map.
                if (!string.IsNullOrEmpty(subType) && _subTypeResourceNames.TryGetValue(objectType, subType, out var resourceNameFromSubTypes))
                    return (resourceNameFromSubTypes, false);

                // A type with an unmatched subtype still gets its type image; only unknown types
                // fall back.
                return _resourceNames.TryGetValue(objectType, out var resourceName) ? (resourceName, false) : (FallbackResourceName, true);
            }
        }

        public class ObjectTypeDuotoneIconResolver : ObjectTypeIconResolver {
            private readonly TwoLevelKeyDictionary<string, string, string> _subTypeResourceNames;

            public ObjectTypeDuotoneIconResolver(IObjectTypeDefinitionRepository objectTypeDefinitionRepository) : base(objectTypeDefinitionRepository) {
                _subTypeResourceNames = new TwoLevelKeyDictionary<string, string, string>(
                    StringComparerEx.CachedOrdinalIgnoreCase,
                    StringComparerEx.CachedOrdinalIgnoreCase) {
                        [ObjectTypeNames.Todo, @"A"] = @"item_icon_todo_priority_a_duotone",
                        [ObjectTypeNames.Todo, @"B"] = @"item_icon_todo_priority_b_duotone",
                        [ObjectTypeNames.Todo, @"C"] = @"item_icon_todo_priority_c_duotone"
                    };
            }

            public override string FallbackResourceName => @"item_icon_unknown_duotone";

            public override (string ResourceName, bool IsFallback) GetResourceIconDescription(Framework.Common.Resources.Icons.CrossIcon icon) {
                var objectType = icon.GetParameterOrDefault(0);
                var subType = icon.GetParameterOrDefault(1);
                if (!string.IsNullOrEmpty(subType) && _subTypeResourceNames.TryGetValue(objectType, subType, out var resourceNameFromSubTypes))
                    return (resourceNameFromSubTypes, false);

                // Any other type or subtype lands here, e.g. Address with subtype "company" gives
                // ("item_icon_unknown_duotone", true).
                return (FallbackResourceName, true);
            }
        }
    }
}
