/*
 * Carries optional extras for creating an address: profile and business card images, a parent
 * company, initial field values, and whether to open the record after saving.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public interface INewAddressCommandParameters
    {
        AddressImage ProfileImage { get; set; }
        AddressImage BusinessCardImage { get; set; }
        /// <summary>
        /// When set, NewContactPersonCommandHandler uses this company instead of the form's primary
        /// data object, provided its type is Address.
        /// </summary>
        ICoreDataObject ParentCompanyDataObject { get; set; }
        Dictionary<FieldName, object> InitialFieldValues { get; set; }

        bool OpenAfterSaving { get; set; }
    }
}
