/*
 * Maps the entity type named in an icon's first parameter to a command_ resource for a link
 * partner. The shared fallback descriptor is returned when the parameter is null, empty or
 * unmapped. The lookup table is an instance field whose initializer runs before any constructor
 * body, so it is already filled when the method runs, even though it is declared after it.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    /// <summary>
    /// The LinkWith branch of the legacy icon resolver.
    /// </summary>
    public class CraftyLinkWithIconResolver : CraftyIconResolver
    {
        protected override string FallbackResourceName => "command_type_unknown";

        protected override CraftyResourceIconDescriptor GetResourceIconDescriptor(Model.Resources.CrossCraftyIcon icon)
        {
            var parameter = icon.GetParameterOrDefault(0);
            // Checked before the cast, so a null or empty string is never converted to
            // ObjectTypeName.
            if (string.IsNullOrEmpty(parameter))
            {
                return FallbackResourceIconDescriptor;
            }

            // The string is converted to ObjectTypeName and matched with that type's own equality,
            // so whether case matters depends on ObjectTypeName. Example: the literal "VOUCHER"
            // and ObjectTypeNames.Receipt both yield command_receipt.
            if (_resourceNames.TryGetValue((ObjectTypeName)parameter, out var resourceName))
            {
                return ResourceIconDescriptor(resourceName);
            }

            // An entity type without an entry gets command_type_unknown; for example,
            // ObjectTypeNames.Report is not listed in this table.
            return FallbackResourceIconDescriptor;
        }

        /// <summary>
        /// Entities may appear as a link partner.
        /// </summary>
        private readonly Dictionary<ObjectTypeName, string> _resourceNames = new Dictionary<ObjectTypeName, string>()
        {
            { ObjectTypeNames.Address,              "command_contact"            },
            { ObjectTypeNames.Appointment,          "command_appointment"        },
            { ObjectTypeNames.Document,             "command_document"           },
            { ObjectTypeNames.EMail,                "command_email"              },
            { ObjectTypeNames.EmailDistributionList, "command_distributionlist"  },
            { ObjectTypeNames.Event,                "command_event"              },
            { ObjectTypeNames.Expenses,             "command_expenses"           },
            { ObjectTypeNames.Holiday,              "command_holiday"            },
            { ObjectTypeNames.Lead,                 "command_lead"               },
            { ObjectTypeNames.Opportunity,          "command_opportunity"        },
            { ObjectTypeNames.PhoneCall,            "command_phone"              },
            { ObjectTypeNames.Product,              "command_product"            },
            { ObjectTypeNames.ProductGroup,         "command_productgroup"       },
            { ObjectTypeNames.ProductUsage,         "command_productusage"       },
            { ObjectTypeNames.Project,              "command_project"            },
            { ObjectTypeNames.Questionnaire,        "command_survey"             },
            { ObjectTypeNames.Receipt,              "command_receipt"            },
            { (ObjectTypeName)"VOUCHER",            "command_receipt"            },
            { ObjectTypeNames.ServiceAgreement,     "command_serviceagreement"   },
            { ObjectTypeNames.Task,                 "command_job"                },
            { ObjectTypeNames.TimeRecord,           "command_timerecord"         },
            { ObjectTypeNames.Todo,                 "command_task"               },
        };
    }
}
