/*
 * Chooses the bundled icon resource and an optional downloaded replacement for in-app entries,
 * with three nested subclasses (paper, flat, duotone) supplying the per-style tables. The first
 * icon parameter is the in-app id throughout. GetResourceIconDescriptor maps the id through the
 * style's ResourceNames table or falls back to the style's placeholder. HasRemoteIcon vetoes the
 * remote icon for ids in the style's blacklist, on top of the base decision. GetRemoteIconOverride
 * translates the id through the static InAppIdMappings and then asks the repository for a
 * definition. The static mapping is shared by every style, while each subclass instance builds its
 * own tables through property initializers.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    /// <summary>
    /// The InApp branch of the legacy in-app icon resolver, split per resource set. Resource resolution is delegated to a
    /// style specific subclass; the optional remote icon comes from the matching in-app definition.
    /// </summary>
    public abstract class CraftyInAppIconResolver : CraftyIconResolver
    {
        // Maps in-app ids of the app itself to the ids of the downloaded in-app definitions whose remote icon is used.
        private static readonly Dictionary<string, string> InAppIdMappings = new Dictionary<string, string>()
        {
            { "dorvalin.holiday", "smartdesign.holiday" },
            { "dorvalin.maps", "smartdesign.map" },
            { "dorvalin.smartsearch", "smartdesign.smartsearch" },
        };

        /// <summary>
        /// Source of downloaded in-app definitions. It is read only in GetRemoteIconOverride, so
        /// resource lookup and the blacklist work without ever touching it.
        /// </summary>
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;

        protected CraftyInAppIconResolver(IInAppDefinitionRepository inAppDefinitionRepository)
        {
            _inAppDefinitionRepository = inAppDefinitionRepository;
        }

        protected override CraftyResourceIconDescriptor GetResourceIconDescriptor(CrossCraftyIcon icon)
        {
            // A null or empty id skips the table lookup and takes the fallback path below.
            var id = icon.GetParameterOrDefault(0);
            // The match is case sensitive, because the style tables use the default string
            // comparer, unlike the record and view tables, which ignore case. For example,
            // "Dorvalin.maps" finds no entry and gets the fallback.
            if (!string.IsNullOrEmpty(id) && ResourceNames.TryGetValue(id, out var resourceName))
            {
                // The second argument is false for a name found in the style table and true for
                // the fallback below, so a consumer of the descriptor can tell a mapped name from
                // a placeholder.
                return new CraftyResourceIconDescriptor(resourceName, false);
            }

            // Example: "smartdesign.task" has no entry in the flat table, so the flat style yields
            // in_app_flat_placeholder with the flag set, whereas the paper style maps the same id
            // to in_app_task.
            return new CraftyResourceIconDescriptor(FallbackResourceName, true);
        }

        protected override bool HasRemoteIcon(CrossCraftyIcon icon)
        {
            // The blacklist can only turn a remote icon off; if the base reports none, the result
            // stays false. Because of short-circuiting, the blacklist is not consulted when the
            // base already returns false.
            return base.HasRemoteIcon(icon) && !IsBlacklistedIcon(icon);
        }

        private bool IsBlacklistedIcon(CrossCraftyIcon icon)
        {
            var id = icon.GetParameterOrDefault(0);
            // Membership is tested on the raw id as it arrives in the icon, not on its
            // InAppIdMappings translation. A blacklist entry must therefore use the untranslated
            // id.
            return !string.IsNullOrEmpty(id) && BlacklistedRemoteInAppIds.Contains(id);
        }

        protected override CrossCraftyIcon GetRemoteIconOverride(CrossCraftyIcon icon)
        {
            var id = icon.GetParameterOrDefault(0);
            // Both lookups must succeed. For example "dorvalin.maps" is translated to
            // "smartdesign.map", and the definition is then fetched under that translated id.
            if (!string.IsNullOrEmpty(id)
                && InAppIdMappings.TryGetValue(id, out var inAppId)
                && _inAppDefinitionRepository.TryGetInApp(inAppId, out var definition))
            {
                return definition.Icon;
            }

            // Null is the no-override result for any id outside InAppIdMappings, which covers
            // every smartdesign.* id. It is also returned for a mapped id whose translated
            // definition is not in the repository.
            return null;
        }

        /// <summary>
        /// The (in-app id) -> resource name mapping of the active style.
        /// </summary>
        protected abstract Dictionary<string, string> ResourceNames { get; }

        /// <summary>
        /// Ids of in-apps the style deliberately suppresses: they may be downloaded, but their remote icon is never
        /// served, so the native fallback resource always wins.
        /// </summary>
        protected abstract HashSet<string> BlacklistedRemoteInAppIds { get; }

        /// <summary>
        /// InApp branch of the paper resource set.
        /// </summary>
        public class CraftyInAppPaperIconResolver : CraftyInAppIconResolver
        {
            /// <summary>
            /// Several ids share one resource: smartdesign.picassosearch, smartdesign.smartsearch
            /// and dorvalin.smartsearch all give in_app_smartsearch, and dorvalin.holiday reuses
            /// in_app_appointments. Any id missing here falls to in_app_documents.
            /// </summary>
            protected override Dictionary<string, string> ResourceNames { get; } = new Dictionary<string, string>()
            {
                { "smartdesign.appselection", "in_app_appselector" },
                { "smartdesign.address", "in_app_contacts" },
                { "smartdesign.address.customer", "in_app_xrm_customer" },
                { "smartdesign.address.employee", "in_app_xrm_employee" },
                { "smartdesign.address.supplier", "in_app_xrm_supplier" },
                { "smartdesign.appointment", "in_app_appointments" },
                { "smartdesign.calendar", "in_app_calendar" },
                { "smartdesign.document", "in_app_documents" },
                { "smartdesign.picassosearch", "in_app_smartsearch" },
                { "smartdesign.smartsearch", "in_app_smartsearch" },
                { "smartdesign.task", "in_app_task" },
                { "smartdesign.ticket", "in_app_ticket" },
                { "smartdesign.todo", "in_app_todo" },
                { "smartdesign.report", "in_app_report" },
                { "smartdesign.phonecall", "in_app_phonecall" },
                { "smartdesign.project", "in_app_projects" },
                { "smartdesign.opportunity", "in_app_opportunity" },
                { "smartdesign.receipts", "in_app_receipt" },
                { "smartdesign.ebid", "in_app_ebid" },
                { "smartdesign.email", "in_app_email" },
                { "smartdesign.questionaire", "in_app_survey" },
                { "smartdesign.product", "in_app_product" },
                { "smartdesign.productgroup", "in_app_productgroup" },
                { "smartdesign.productusage", "in_app_productusage" },
                { "smartdesign.serviceagreement", "in_app_serviceagreement" },
                { "smartdesign.time", "in_app_timerecord" },
                { "smartdesign.cockpit.mobile", "in_app_cockpit" },
                { "dorvalin.holiday", "in_app_appointments" },
                { "dorvalin.maps", "in_app_maps" },
                { "dorvalin.settings", "in_app_settings" },
                { "dorvalin.smartsearch", "in_app_smartsearch" },
                { "smartdesign.expenses", "in_app_expenses" },
            };

            /// <summary>
            /// Every id listed here also has an entry in ResourceNames, so suppressing its remote
            /// icon still leaves a mapped local name rather than the fallback.
            /// </summary>
            protected override HashSet<string> BlacklistedRemoteInAppIds { get; } = new HashSet<string>()
            {
                "smartdesign.picassosearch",
                "smartdesign.smartsearch",
                "smartdesign.address.customer",
                "smartdesign.address.employee",
                "smartdesign.address.supplier",
                "smartdesign.appselection",
            };

            /// <summary>
            /// Paper has no placeholder resource of its own, so an unmapped id shows the documents
            /// icon, with the fallback flag set to true.
            /// </summary>
            protected override string FallbackResourceName => "in_app_documents";

            public CraftyInAppPaperIconResolver(IInAppDefinitionRepository inAppDefinitionRepository)
                : base(inAppDefinitionRepository)
            {
            }
        }

        /// <summary>
        /// InApp branch of the flat resource set.
        /// </summary>
        public class CraftyInAppFlatIconResolver : CraftyInAppIconResolver
        {
            /// <summary>
            /// Only six ids have flat artwork. Every other in-app id, including all smartdesign.*
            /// ids except appselection and cockpit.mobile, resolves to in_app_flat_placeholder.
            /// </summary>
            protected override Dictionary<string, string> ResourceNames { get; } = new Dictionary<string, string>()
            {
                { "smartdesign.appselection", "in_app_flat_appselector" },
                { "smartdesign.cockpit.mobile", "in_app_flat_cockpit" },
                { "dorvalin.holiday", "in_app_flat_holiday" },
                { "dorvalin.maps", "in_app_flat_maps" },
                { "dorvalin.settings", "in_app_flat_settings" },
                { "dorvalin.smartsearch", "in_app_flat_search" },
            };

            /// <summary>
            /// Unlike paper, the search and address ids are not blocked here, so their remote icons
            /// remain available whenever the base allows them.
            /// </summary>
            protected override HashSet<string> BlacklistedRemoteInAppIds { get; } = new HashSet<string>()
            {
                "smartdesign.appselection",
            };

            protected override string FallbackResourceName => "in_app_flat_placeholder";

            public CraftyInAppFlatIconResolver(IInAppDefinitionRepository inAppDefinitionRepository)
                : base(inAppDefinitionRepository)
            {
            }
        }

        /// <summary>
        /// InApp branch of the duotone resource set.
        /// </summary>
        public class CraftyInAppDuotoneIconResolver : CraftyInAppIconResolver
        {
            /// <summary>
            /// Has the same six keys as the flat table, so both styles put the same ids on their
            /// own artwork and send every other id to their placeholder.
            /// </summary>
            protected override Dictionary<string, string> ResourceNames { get; } = new Dictionary<string, string>()
            {
                { "smartdesign.appselection", "in_app_duotone_appselector" },
                { "smartdesign.cockpit.mobile", "in_app_duotone_cockpit" },
                { "dorvalin.holiday", "in_app_duotone_holiday" },
                { "dorvalin.maps", "in_app_duotone_maps" },
                { "dorvalin.settings", "in_app_duotone_settings" },
                { "dorvalin.smartsearch", "in_app_duotone_search" },
            };

            protected override HashSet<string> BlacklistedRemoteInAppIds { get; } = new HashSet<string>()
            {
                "smartdesign.appselection",
            };

            /// <summary>
            /// Returned, with the fallback flag, for every id outside the six keys above.
            /// </summary>
            protected override string FallbackResourceName => "in_app_duotone_placeholder";

            public CraftyInAppDuotoneIconResolver(IInAppDefinitionRepository inAppDefinitionRepository)
                : base(inAppDefinitionRepository)
            {
            }
        }
    }
}
