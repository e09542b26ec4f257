using System;
using System.Collections.Generic;
using VelreRa.Collection;
using DorvaLin.Core.DSL.Model.Resources;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    /// <summary>
    /// The record branch of the legacy icon resolver. Besides the resource set, the remote icon is suppressed for sub
    /// types the bundled resource set deliberately renders itself (todo priorities A/B/C), so the themed local variant is
    /// used instead of the remote one.
    /// </summary>
    public abstract class CraftyRecordIconResolver : CraftyIconResolver
    {
        /// <summary>
        /// These priority codes are used by the blacklist and by both styles' sub type tables.
        /// Changing a value here changes all three places at once, which keeps the veto and the
        /// local resources aligned.
        /// </summary>
        private const string TODO_SUBTYPE_A = "A";
        private const string TODO_SUBTYPE_B = "B";
        private const string TODO_SUBTYPE_C = "C";

        /// <summary>
        /// Record entity to blacklisted sub types (case insensitive on both levels).
        /// </summary>
        private readonly TwoLevelKeyDictionary<string, string, bool> _blacklistedSubTypes;

        /// <summary>
        /// Protected, so only subclasses construct it; each instance builds its own blacklist.
        /// </summary>
        protected CraftyRecordIconResolver()
        {
            var blacklistedSubTypes = new TwoLevelKeyDictionary<string, string, bool>(
                StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);
            // Only the presence of a key pair matters. The stored true is discarded by
            // IsBlacklistedRemoteIcon.
            blacklistedSubTypes.Add((string)ObjectTypeNames.Todo, TODO_SUBTYPE_A, true);
            blacklistedSubTypes.Add((string)ObjectTypeNames.Todo, TODO_SUBTYPE_B, true);
            blacklistedSubTypes.Add((string)ObjectTypeNames.Todo, TODO_SUBTYPE_C, true);
            _blacklistedSubTypes = blacklistedSubTypes;
        }

        protected override bool HasRemoteIcon(CrossCraftyIcon icon)
        {
            return base.HasRemoteIcon(icon) && !IsBlacklistedRemoteIcon(icon);
        }

        private bool IsBlacklistedRemoteIcon(CrossCraftyIcon icon)
        {
            var entity = icon.GetParameterOrDefault(0);
            var subType = icon.GetParameterOrDefault(1);
            return !string.IsNullOrEmpty(entity) && !string.IsNullOrEmpty(subType)
                                                 && _blacklistedSubTypes.TryGetValue(entity, subType, out _);
        }

        /// <summary>
        /// Classic record resource set.
        /// </summary>
        public class CraftyRecordClassicIconResolver : CraftyRecordIconResolver
        {
            /// <summary>
            /// Record entity to resource name (case insensitive).
            /// </summary>
            private readonly IDictionary<string, string> _resourceNames =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { (string)ObjectTypeNames.Address,              "item_icon_address_person"       },
                    { (string)ObjectTypeNames.Appointment,          "item_icon_appointment"          },
                    { (string)ObjectTypeNames.Report,               "item_icon_gwreport"             },
                    { (string)ObjectTypeNames.Document,             "item_icon_document"             },
                    { (string)ObjectTypeNames.Todo,                 "item_icon_todo"                 },
                    { (string)ObjectTypeNames.Task,                 "item_icon_task"                 },
                    { (string)ObjectTypeNames.Project,              "item_icon_project"              },
                    { (string)ObjectTypeNames.PhoneCall,            "item_icon_phonecall"            },
                    { (string)ObjectTypeNames.Opportunity,          "item_icon_opportunities"        },
                    { "VOUCHER",                                    "item_icon_receipt"              },
                    { (string)ObjectTypeNames.Receipt,              "item_icon_receipt"              },
                    { (string)ObjectTypeNames.Holiday,              "item_icon_holiday"              },
                    { (string)ObjectTypeNames.EMail,                "item_icon_email"                },
                    { (string)ObjectTypeNames.Questionnaire,        "item_icon_survey"               },
                    { (string)ObjectTypeNames.Product,              "item_icon_product"              },
                    { (string)ObjectTypeNames.ProductGroup,         "item_icon_productgroup"         },
                    { (string)ObjectTypeNames.ProductUsage,         "item_icon_productusage"         },
                    { (string)ObjectTypeNames.ServiceAgreement,     "item_icon_serviceagreement"     },
                    { (string)ObjectTypeNames.TimeRecord,           "item_icon_timerecording"        },
                    { (string)ObjectTypeNames.Expenses,             "item_icon_expenses"             },
                    { (string)ObjectTypeNames.EmailDistributionList, "item_icon_distributionlist"    },
                };

            /// <summary>
            /// Record entity to sub type to resource name (case insensitive on both levels).
            /// </summary>
            private readonly TwoLevelKeyDictionary<string, string, string> _subTypeResourceNames;

            /// <summary>
            /// Sub type entries refine an entity, and GetResourceIconDescriptor checks them before
            /// the plain entity table.
            /// </summary>
            public CraftyRecordClassicIconResolver()
            {
                var subTypeResourceNames = new TwoLevelKeyDictionary<string, string, string>(
                    StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);
                subTypeResourceNames.Add((string)ObjectTypeNames.Address, "company", "item_icon_address_company");
                subTypeResourceNames.Add((string)ObjectTypeNames.Address, "contactperson", "item_icon_address_contact_person");
                subTypeResourceNames.Add((string)ObjectTypeNames.Document, "url", "item_icon_document_type_url");
                subTypeResourceNames.Add((string)ObjectTypeNames.EMail, "attachment", "item_icon_email_attachment");
                subTypeResourceNames.Add((string)ObjectTypeNames.Task, "ticket", "item_icon_ticket");
                subTypeResourceNames.Add((string)ObjectTypeNames.Task, "milestone", "item_icon_task_milestone");
                subTypeResourceNames.Add((string)ObjectTypeNames.Todo, TODO_SUBTYPE_A, "item_icon_todo_priority_a");
                subTypeResourceNames.Add((string)ObjectTypeNames.Todo, TODO_SUBTYPE_B, "item_icon_todo_priority_b");
                subTypeResourceNames.Add((string)ObjectTypeNames.Todo, TODO_SUBTYPE_C, "item_icon_todo_priority_c");
                _subTypeResourceNames = subTypeResourceNames;
            }

            /// <summary>
            /// Used when the entity is null, empty or not in either table.
            /// </summary>
            protected override string FallbackResourceName => "item_icon_unknown";

            protected override CraftyResourceIconDescriptor GetResourceIconDescriptor(CrossCraftyIcon icon)
            {
                var entity = icon.GetParameterOrDefault(0);
                // Without an entity, neither table is consulted, so a sub type on its own never
                // selects a resource.
                if (string.IsNullOrEmpty(entity))
                {
                    return FallbackResourceIconDescriptor;
                }

                var subType = icon.GetParameterOrDefault(1);
                // Example: (Address, "COMPANY") finds item_icon_address_company, because both
                // levels ignore case.
                if (!string.IsNullOrEmpty(subType)
                    && _subTypeResourceNames.TryGetValue(entity, subType, out var subTypeResourceName))
                {
                    return ResourceIconDescriptor(subTypeResourceName);
                }

                if (_resourceNames.TryGetValue(entity, out var resourceName))
                {
                    return ResourceIconDescriptor(resourceName);
                }

                return FallbackResourceIconDescriptor;
            }
        }

        /// <summary>
        /// Duotone record resource set.
        /// </summary>
        public class CraftyRecordDuotoneIconResolver : CraftyRecordIconResolver
        {
            /// <summary>
            /// Record entity to sub type to resource name (case insensitive on both levels).
            /// </summary>
            private readonly TwoLevelKeyDictionary<string, string, string> _subTypeResourceNames;

            public CraftyRecordDuotoneIconResolver()
            {
                var subTypeResourceNames = new TwoLevelKeyDictionary<string, string, string>(
                    StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);
                subTypeResourceNames.Add((string)ObjectTypeNames.Todo, TODO_SUBTYPE_A, "item_icon_todo_priority_a_duotone");
                subTypeResourceNames.Add((string)ObjectTypeNames.Todo, TODO_SUBTYPE_B, "item_icon_todo_priority_b_duotone");
                subTypeResourceNames.Add((string)ObjectTypeNames.Todo, TODO_SUBTYPE_C, "item_icon_todo_priority_c_duotone");
                _subTypeResourceNames = subTypeResourceNames;
            }

            protected override string FallbackResourceName => "item_icon_unknown_duotone";

            protected override CraftyResourceIconDescriptor GetResourceIconDescriptor(CrossCraftyIcon icon)
            {
                var entity = icon.GetParameterOrDefault(0);
                var subType = icon.GetParameterOrDefault(1);
                if (!string.IsNullOrEmpty(subType)
                    && _subTypeResourceNames.TryGetValue(entity, subType, out var subTypeResourceName))
                {
                    return ResourceIconDescriptor(subTypeResourceName);
                }

                return FallbackResourceIconDescriptor;
            }
        }
    }
}
