/*
 * Resolves view icons in classic and duotone styles nested as subclasses. The first parameter
 * names an entity and the second a view kind. The base part permits a remote icon only when the
 * base class does and the view kind is not Map, History or FavoriteList. Those are exactly the
 * kinds that both styles map to local sub type resources. A kind added to a style's sub type table
 * must also be added to CanUseDefaultViewIcon, or HasRemoteIcon would keep reporting true for it.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Resources;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    /// <summary>
    /// The View branch of the legacy icon resolver. The bundled resource set overrides several sub types (map, history,
    /// favourite list) even when a remote view icon exists, so those keep their local variant.
    /// </summary>
    public abstract class CraftyViewIconResolver : CraftyIconResolver
    {
        protected override bool HasRemoteIcon(CrossCraftyIcon icon)
        {
            // The kind check can only withdraw a remote icon the base allows; it never adds one.
            return base.HasRemoteIcon(icon) && CanUseDefaultViewIcon(icon);
        }

        /// <summary>
        /// Returns false only for the three kinds with local artwork, compared ignoring case, so
        /// "MAP" counts as Map. A missing kind, List and any unrecognised kind all return true.
        /// </summary>
        private bool CanUseDefaultViewIcon(CrossCraftyIcon icon)
        {
            var subType = icon.GetParameterOrDefault(1);
            if (string.IsNullOrEmpty(subType) || string.Equals(subType, ViewKinds.List, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (string.Equals(subType, ViewKinds.Map, StringComparison.OrdinalIgnoreCase)
                || string.Equals(subType, ViewKinds.History, StringComparison.OrdinalIgnoreCase)
                || string.Equals(subType, ViewKinds.FavoriteList, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Classic view resource set. The sub type based overrides take precedence over the entity mapping.
        /// </summary>
        public class CraftyViewClassicIconResolver : CraftyViewIconResolver
        {
            /// <summary>
            /// Record entity to resource name (case insensitive).
            /// </summary>
            private readonly IDictionary<string, string> _resourceNames =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { (string)ObjectTypeNames.Address,              "view_icon_address"         },
                    { (string)ObjectTypeNames.Appointment,          "view_icon_appointment"     },
                    { (string)ObjectTypeNames.Document,             "view_icon_document"        },
                    { (string)ObjectTypeNames.Todo,                 "view_icon_todo"            },
                    { (string)ObjectTypeNames.Task,                 "view_icon_task"            },
                    { (string)ObjectTypeNames.Project,              "view_icon_project"         },
                    { (string)ObjectTypeNames.PhoneCall,            "view_icon_phonecall"       },
                    { (string)ObjectTypeNames.Opportunity,          "view_icon_opportunities"   },
                    { "VOUCHER",                                    "view_icon_receipt"         },
                    { (string)ObjectTypeNames.Receipt,              "view_icon_receipt"         },
                    { (string)ObjectTypeNames.EMail,                "view_icon_email"           },
                    { (string)ObjectTypeNames.Questionnaire,        "view_icon_survey"          },
                    { (string)ObjectTypeNames.Product,              "view_icon_product"         },
                    { (string)ObjectTypeNames.ProductGroup,         "view_icon_product"         },
                    { (string)ObjectTypeNames.ProductUsage,         "view_icon_productusage"    },
                    { (string)ObjectTypeNames.ServiceAgreement,     "view_icon_serviceagreement" },
                    { (string)ObjectTypeNames.TimeRecord,           "view_icon_timerecording"   },
                    { (string)ObjectTypeNames.Expenses,             "view_icon_expenses"        },
                    { (string)ObjectTypeNames.EmailDistributionList, "view_icon_distributionlist" },
                };

            /// <summary>
            /// View sub type to resource name (case insensitive).
            /// </summary>
            private readonly IDictionary<string, string> _subTypeResourceNames =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { ViewKinds.Map,        "view_icon_maps"            },
                    { ViewKinds.History,    "view_icon_history"         },
                    { ViewKinds.FavoriteList, "view_icon_offline_marked" },
                };

            /// <summary>
            /// The classic view set falls back to the record unknown icon, not to a view_ resource.
            /// </summary>
            protected override string FallbackResourceName => "item_icon_unknown";

            /// <summary>
            /// Order matters: a matching view kind wins over the entity, so (Address, "map") gives
            /// view_icon_maps rather than view_icon_address.
            /// </summary>
            protected override CraftyResourceIconDescriptor GetResourceIconDescriptor(CrossCraftyIcon icon)
            {
                var entity = icon.GetParameterOrDefault(0);
                var subType = icon.GetParameterOrDefault(1);

                if (!string.IsNullOrEmpty(subType) && _subTypeResourceNames.TryGetValue(subType, out var subTypeResourceName))
                {
                    return ResourceIconDescriptor(subTypeResourceName);
                }

                // The entity is checked for empty before this lookup, like the sub type.
                if (!string.IsNullOrEmpty(entity) && _resourceNames.TryGetValue(entity, out var resourceName))
                {
                    // Example: (Address, "List") has no sub type entry and resolves here to
                    // view_icon_address. ProductGroup reuses view_icon_product.
                    return ResourceIconDescriptor(resourceName);
                }

                // Reached for an empty or unmapped entity with no matching view kind; for example,
                // (Report, no kind) lands here, because Report has no view entry.
                return FallbackResourceIconDescriptor;
            }
        }

        /// <summary>
        /// Duotone view resource set.
        /// </summary>
        public class CraftyViewDuotoneIconResolver : CraftyViewIconResolver
        {
            /// <summary>
            /// View sub type to resource name (case insensitive).
            /// </summary>
            private readonly IDictionary<string, string> _subTypeResourceNames =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { ViewKinds.Map,        "view_icon_maps_duotone"            },
                    { ViewKinds.History,    "view_icon_history_duotone"         },
                    { ViewKinds.FavoriteList, "view_icon_offline_marked_duotone" },
                };

            /// <summary>
            /// Returned for every view whose kind is not one of the three mapped kinds, whatever
            /// the entity.
            /// </summary>
            protected override string FallbackResourceName => "view_icon_unknown_duotone";

            /// <summary>
            /// This style has no entity table, so only the view kind decides the result and the
            /// entity parameter is never read.
            /// </summary>
            protected override CraftyResourceIconDescriptor GetResourceIconDescriptor(CrossCraftyIcon icon)
            {
                var subType = icon.GetParameterOrDefault(1);
                if (!string.IsNullOrEmpty(subType) && _subTypeResourceNames.TryGetValue(subType, out var subTypeResourceName))
                {
                    return ResourceIconDescriptor(subTypeResourceName);
                }

                return FallbackResourceIconDescriptor;
            }
        }
    }
}
