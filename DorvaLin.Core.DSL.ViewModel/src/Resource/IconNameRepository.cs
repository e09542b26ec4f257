using System;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using ObjectTypeName = LorleRix.DomainEntity.ObjectTypeName;
using UserType = LorleRix.DomainEntity.UserType;


namespace DorvaLin.Core.DSL.ViewModel.Resource
{
    public sealed class IconNameRepository : IIconNameRepository
    {
		
        private const string UNKNOWN_OBJECTTYPE_ICON_NAME = "item_icon_unknown";
        private const string UNKNOWN_FILETYPE_ICON_NAME = "item_icon_document_type_unknown";
        private const string UNKNOWN_VIEW_ICON_NAME = "item_icon_unknown";

        /// <summary>
        /// Uses the default, case-sensitive comparer, unlike the static subtype tables below, so an
        /// object type name must match a key exactly, including case.
        /// </summary>
        private readonly IDictionary<string, string> _itemIconRepository = new Dictionary<string, string>
        {
            {ObjectTypeNames.Address, "item_icon_address_person"},
            {ObjectTypeNames.Appointment, "item_icon_appointment"},
            {ObjectTypeNames.Report, "item_icon_gwreport"},
            {ObjectTypeNames.Document, "item_icon_document"},
            {ObjectTypeNames.Todo, "item_icon_todo"},
            {ObjectTypeNames.Task, "item_icon_task"},
            {ObjectTypeNames.Project, "item_icon_project"},
            {ObjectTypeNames.PhoneCall, "item_icon_phonecall"},
            {ObjectTypeNames.Opportunity, "item_icon_opportunities"},
            {"VOUCHER", "item_icon_receipt"},
            {ObjectTypeNames.Receipt, "item_icon_receipt"},
            {ObjectTypeNames.Holiday, "item_icon_holiday"},
            {ObjectTypeNames.EMail, "item_icon_email"},
            {ObjectTypeNames.Questionnaire, "item_icon_survey"},
            {ObjectTypeNames.Product, "item_icon_product"},
            {ObjectTypeNames.ProductGroup, "item_icon_productgroup"},
            {ObjectTypeNames.ProductUsage, "item_icon_productusage"},
            {ObjectTypeNames.ServiceAgreement, "item_icon_serviceagreement"},
            {ObjectTypeNames.TimeRecord, "item_icon_timerecording"},
            {ObjectTypeNames.Expenses, "item_icon_expenses"},
            {ObjectTypeNames.EmailDistributionList, "item_icon_distributionlist"}
        };

        /// <summary>
        /// Per-object-type view icons, consulted only after ViewKindIconRepository has no entry for
        /// the view kind.
        /// </summary>
        private readonly IDictionary<string, string> _viewIconRepository = new Dictionary<string, string>
        {
            {ObjectTypeNames.Address, "view_icon_address"},
            {ObjectTypeNames.Appointment, "view_icon_appointment"},
            {ObjectTypeNames.Document, "view_icon_document"},
            {ObjectTypeNames.Todo, "view_icon_todo"},
            {ObjectTypeNames.Task, "view_icon_task"},
            {ObjectTypeNames.Project, "view_icon_project"},
            {ObjectTypeNames.PhoneCall, "view_icon_phonecall"},
            {ObjectTypeNames.Opportunity, "view_icon_opportunities"},
            {"VOUCHER", "view_icon_receipt"},
            {ObjectTypeNames.Receipt, "view_icon_receipt"},
            {ObjectTypeNames.EMail, "view_icon_email"},
            {ObjectTypeNames.Questionnaire, "view_icon_survey"},
            {ObjectTypeNames.Product, "view_icon_product"},
            {ObjectTypeNames.ProductGroup, "view_icon_product"},
            {ObjectTypeNames.ProductUsage, "view_icon_productusage"},
            {ObjectTypeNames.ServiceAgreement, "view_icon_serviceagreement"},
            {ObjectTypeNames.TimeRecord, "view_icon_timerecording"},
            {ObjectTypeNames.Expenses, "view_icon_expenses"},
            {ObjectTypeNames.EmailDistributionList, "view_icon_distributionlist"}
        };

        /// <summary>
        /// Checked before the object type, so a MapView or History view gets this icon whatever
        /// object type it shows; matching ignores case.
        /// </summary>
        private static readonly IDictionary<string, string> ViewKindIconRepository =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"MapView", "view_icon_maps"},
                {"History", "view_icon_history"}
            };

        /// <summary>
        /// Subtype table consulted only when the object type is ADDRESS; subtype matching ignores
        /// case.
        /// </summary>
        private static readonly IDictionary<string, string> AddressIconRepository =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"singlecontact", "item_icon_address_person"},
                {"company", "item_icon_address_company"},
                {"contactperson", "item_icon_address_contact_person"},
            };

        private static readonly IDictionary<string, string> DocumentIconRepository =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"URL", "item_icon_document_type_url"}
            };

        /// <summary>
        /// Keyed by file extension, ignoring case, so "pdf" and "PDF" both match, and several
        /// extensions share one icon, such as DOCX with DOC. Keys carry no leading dot, so ".pdf"
        /// falls back to the unknown file type icon.
        /// </summary>
        private static readonly IDictionary<string, string> FileTypeIconRepository =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"DOC", "item_icon_document_type_doc"},
                {"DOCX", "item_icon_document_type_doc"},
                {"JPG", "item_icon_document_type_jpg"},
                {"JPEG", "item_icon_document_type_jpg"},
                {"PDF", "item_icon_document_type_pdf"},
                {"PNG", "item_icon_document_type_png"},
                {"PPT", "item_icon_document_type_ppt"},
                {"PPTX", "item_icon_document_type_ppt"},
                {"TXT", "item_icon_document_type_txt"},
                {"URL", "item_icon_document_type_url"},
                {"XLS", "item_icon_document_type_xls"},
                {"XLSX", "item_icon_document_type_xls"},
                {"XLT", "item_icon_document_type_xls"},
                {"XLTX", "item_icon_document_type_xls"}
            };

        private static readonly IDictionary<string, string> TaskIconRepository =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"TICKET", "item_icon_ticket"}
            };

        private static readonly IDictionary<string, string> TodoIconRepository =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"A", "item_icon_todo_priority_a"},
                {"B", "item_icon_todo_priority_b"},
                {"C", "item_icon_todo_priority_c"}
            };

        /// <summary>
        /// Uses the default case-sensitive comparer and is read through the indexer, so a key in
        /// different case does not match.
        /// </summary>
        private static readonly IDictionary<string, string> BusinessCardIconRepository = new Dictionary<string, string>
        {
            { "CONTACT", "businesscard_icon_address_person" },
            { "COMPANY", "businesscard_icon_address_company" },

            { "EBID", "businesscard_icon_ebid" },
            { "ECHOBOT", "businesscard_icon_echobot" },
        };

        private static readonly IDictionary<string, string> MapsBusinessCardIconRepository = new Dictionary<string, string>
        {
            { "CONTACT", "maps_businesscard_icon_address_person" },
            { "COMPANY", "maps_businesscard_icon_address_company" }
        };

        /// <summary>
        /// Convenience overload that discards the reference type and the fallback flag.
        /// </summary>
        public string GetIconNameForIconReferenceUrl(string iconReferenceUrl)
        {
            IconReferenceType iconReferenceType;
            bool isFallbackIconName;
            return GetIconNameForIconReferenceUrl(iconReferenceUrl, out iconReferenceType, out isFallbackIconName);
        }

        public string GetIconNameForIconReferenceUrl(string iconReferenceUrl, out IconReferenceType iconReferenceType, out bool isFallbackIconName)
        {
            iconReferenceType = IconReferenceType.Unknown;
            isFallbackIconName = false;

            string[] referenceParameters;
            if (!IconReferenceUrls.TryParse(iconReferenceUrl, out iconReferenceType, out referenceParameters))
            {
                return string.Empty;
            }

            // TryParse succeeds only with at least one parameter, so index 0 always exists here.
            var param1 = referenceParameters[0];
            var param2 = referenceParameters.Length > 1 ? referenceParameters[1] : null;

            switch (iconReferenceType)
            {
                case IconReferenceType.ObjectType:
                    return GetIconNameForObjectTypeIconReference(param1, param2, out isFallbackIconName);

                case IconReferenceType.FileType:
                    return GetIconNameForFileTypeIconReference(param1, out isFallbackIconName);

                // For views, TryParse has already stripped the _LIST suffix from the first
                // parameter; the second parameter, if any, is the view kind.
                case IconReferenceType.View:
                    return GetIconNameForViewIconReference((ObjectTypeName)param1, param2, out isFallbackIconName);

                default:
                    // should never be the case
                    return string.Empty;
            }
        }

        /// <summary>
        /// Tries the subtype table first. An empty result, whether the object type has no subtype
        /// table or the subtype is missing from it, drops through to the generic object type icon
        /// and finally to the unknown icon with the flag set.
        /// </summary>
        private string GetIconNameForObjectTypeIconReference(string objectTypeName, string subType,
            out bool isFallbackIconName)
        {
            if (!string.IsNullOrEmpty(subType))
            {
                var subTypeIconName = GetIconNameForObjectTypeWithSubTypeIconReference((ObjectTypeName)objectTypeName, subType);
                if (!string.IsNullOrEmpty(subTypeIconName))
                {
                    isFallbackIconName = false;
                    return subTypeIconName;
                }
            }

            string genericIconName;
            if (_itemIconRepository.TryGetValue(objectTypeName, out genericIconName))
            {
                isFallbackIconName = false;
                return genericIconName;
            }

            isFallbackIconName = true;
            return UNKNOWN_OBJECTTYPE_ICON_NAME;
        }

        private string GetIconNameForViewIconReference(ObjectTypeName objectTypeName, string viewKind, out bool isFallbackIconName)
        {
            string subKindIconName;
            if (!string.IsNullOrEmpty(viewKind) &&
                ViewKindIconRepository.TryGetValue(viewKind, out subKindIconName))
            {
                isFallbackIconName = false;
                return subKindIconName;
            }

            string objectTypeIconName;
            if (_viewIconRepository.TryGetValue((string)objectTypeName, out objectTypeIconName))
            {
                isFallbackIconName = false;
                return objectTypeIconName;
            }

            isFallbackIconName = true;
            return UNKNOWN_VIEW_ICON_NAME;
        }

        /// <summary>
        /// Only four object type names have subtype tables, and the switch compares the name's
        /// string form exactly and case-sensitively; string.Empty tells the caller there was no
        /// match.
        /// </summary>
        private string GetIconNameForObjectTypeWithSubTypeIconReference(ObjectTypeName objectTypeName, string subType)
        {
            switch ((string)objectTypeName)
            {
                case "ADDRESS":
                {
                    string iconNameForObjectSubType;
                    if (AddressIconRepository.TryGetValue(subType, out iconNameForObjectSubType))
                    {
                        return iconNameForObjectSubType;
                    }
                    break;
                }
                case "DOCUMENT":
                {
                    string iconNameForObjectSubType;
                    if (DocumentIconRepository.TryGetValue(subType, out iconNameForObjectSubType))
                    {
                        return iconNameForObjectSubType;
                    }
                    break;
                }
                case "TASK":
                {
                    string iconNameForObjectSubType;
                    if (TaskIconRepository.TryGetValue(subType, out iconNameForObjectSubType))
                    {
                        return iconNameForObjectSubType;
                    }
                    break;
                }
                case "TODO":
                {
                    string iconNameForObjectSubType;
                    if (TodoIconRepository.TryGetValue(subType, out iconNameForObjectSubType))
                    {
                        return iconNameForObjectSubType;
                    }
                    break;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// A null or empty extension skips the lookup and gets the unknown file type icon with the
        /// flag set.
        /// </summary>
        private string GetIconNameForFileTypeIconReference(string fileType, out bool isFallbackIconName)
        {
            string iconName;
            if (!string.IsNullOrEmpty(fileType) &&
                FileTypeIconRepository.TryGetValue(fileType, out iconName))
            {
                isFallbackIconName = false;
                return iconName;
            }

            isFallbackIconName = true;
            return UNKNOWN_FILETYPE_ICON_NAME;
        }

        /// <summary>
        /// Same generic table as for object type references, but with no subtype handling and no
        /// fallback flag.
        /// </summary>
        public string GetIconNameForObjectTypeName(ObjectTypeName objectTypeName)
        {
            var objectTypeIconName = string.Empty;
            if (_itemIconRepository.TryGetValue(objectTypeName, out objectTypeIconName))
            {
                return objectTypeIconName;
            }

            return UNKNOWN_OBJECTTYPE_ICON_NAME;
        }

        /// <summary>
        /// User types not listed yield string.Empty rather than a fallback icon.
        /// </summary>
        public string GetDefaultIconForUserType(UserType userType)
        {
            switch (userType)
            {
                case UserType.User: return "permissionowner_user";
                case UserType.Group: return "permissionowner_group";
                case UserType.Resource: return "permissionowner_resource";
                default: return string.Empty;
            }
        }

        public const string NotificationLastLoginIcon = "notification_icon_lastlogin";
        public const string NotificationMarkFavoriteIcon = "notification_icon_mark_favorite";
        public const string NotificationUnmarkFavoriteIcon = "notification_icon_unmark_favorite";
        public const string NotificationHintIcon = "notification_icon_hint";
        public const string NotificationWarningIcon = "notification_icon_warning";
        public const string NotificationSuccessIcon = "notification_icon_success";
        public const string SublabelErrorIcon = "sublabel_error_icon";
        public static string SublabelWarningIcon
        {
            get { return "sublabel_warning_icon"; }
        }
        public const string OverlayIconOfflineFavorizationInProgress = "overlay_offline_favorization_in_progress";
        public const string OverlayIconOfflineAvailable = "overlay_offline_available";
        public const string StringTreeSuggestNodeOpen = "string_tree_suggest_opened_node_indicator";
        public const string StringTreeSuggestNodeClosed = "string_tree_suggest_closed_node_indicator";

        /// <summary>
        /// Both keys used here exist in the table, so this lookup cannot miss.
        /// </summary>
        public string GetDefaultIconNameForBusinessCardByAddressType(bool isCompany)
        {
            return BusinessCardIconRepository[isCompany ? "COMPANY" : "CONTACT"];
        }

        public string GetDefaultIconNameForMapsBusinessCardByAddressType(bool isCompany)
        {
            return MapsBusinessCardIconRepository[isCompany ? "COMPANY" : "CONTACT"];
        }

        /// <summary>
        /// Only CONTACT, COMPANY, EBID and ECHOBOT, in exactly that case, are found; any other name
        /// makes the indexer throw KeyNotFoundException.
        /// </summary>
        public string GetIconNameForBusinessCardActions(string actionName)
        {
            return BusinessCardIconRepository[actionName];
        }
    }
}
