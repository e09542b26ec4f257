/*
 * Turns an address data object into a BusinessCard by filling a BusinessCardBuilder. CreateAsync
 * checks the object type and then branches on the organisation flag. Companies get a company name,
 * an optional department and one fixed field slot per contact kind. Individuals get name parts,
 * optional company, department, title and birthday, plus one slot per requested type chosen by the
 * GetContact*Index switches. The Add* helpers read the indexed fields, skip empty values and
 * attach captions. Both branches then optionally load the backend user image into a temporary file
 * and set the revision from the address check date before Build.
 */
using VelreRa.Storage;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Storage.Files;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using static DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.BusinessCard;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard
{
    public class BusinessCardFactory : IBusinessCardFactory
    {
        /// <summary>
        /// Resolves ISO country codes to display names in AddAddress. Unresolved codes are passed
        /// through raw.
        /// </summary>
        private readonly ICountryRepository _countryRepository;
        /// <summary>
        /// Used only to download the user image in AddAddressImageAsync.
        /// </summary>
        private readonly IBackend _backend;
        /// <summary>
        /// Supplies the temporary file that holds the downloaded image before it is handed to the
        /// builder.
        /// </summary>
        private readonly IStorageItemRepository _storageItemRepository;
        /// <summary>
        /// Provides the address captions for slots 1 to 3 in GetAddressCaption.
        /// </summary>
        private readonly IAppSpecificStrings _appSpecificStrings;

        public BusinessCardFactory(ICountryRepository countryRepository, IBackend backend, IStorageItemRepository storageItemRepository, IAppSpecificStrings appSpecificStrings)
        {
            this._countryRepository = countryRepository;
            this._backend = backend;
            this._storageItemRepository = storageItemRepository;
            this._appSpecificStrings = appSpecificStrings;
        }

        /// <summary>
        /// Throws BusinessCardCreationException for a null object or a type other than Address. The
        /// cancellation token is observed only during the image download, so the synchronous field
        /// reading cannot be cancelled.
        /// </summary>
        public async Task<BusinessCard> CreateAsync(ICoreDataObject addressCoreDataObject, BusinessCardCreationOptions options, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validate the supplied data object.
            if (addressCoreDataObject == null)
            {
                throw new BusinessCardCreationException("Cannot create a business card from a null data object.");
            }
            string objectType = addressCoreDataObject.ObjectTypeName;
            if (objectType != ObjectTypeNames.Address)
            {
                throw new BusinessCardCreationException($"Cannot create business card from a data object of type {objectType}");
            }

            // Build the business card.
            BusinessCard.BusinessCardBuilder builder;
            // The organisation flag is read as bool and selects the branch. Its value decides
            // which options are honoured at all, e.g. IncludeCompanyName and IncludeBirthday are
            // only consulted for individuals.
            if (addressCoreDataObject[FieldNames.Address.IsOrganisation].GetValue<bool>())
            {
                builder = new BusinessCardBuilder(BusinessCardType.Company)
                    .WithCompanyName(GetFieldCaption(addressCoreDataObject, FieldNames.Address.CompanyName), GetStringFieldValue(addressCoreDataObject, FieldNames.Address.CompanyName));

                if (options.IncludeDepartment)
                {
                    builder.WithDepartment(GetFieldCaption(addressCoreDataObject, FieldNames.Address.Department), GetStringFieldValue(addressCoreDataObject, FieldNames.Address.Department));
                }

                // For companies only the Work (or Default for email) entry of each option set is
                // checked, and its slot is fixed. Example: IncludedEmailTypes {Default, Home}
                // reads only Email slot 5, and Home is ignored.
                if (options.IncludedAddressTypes.Contains(BusinessCardAddressType.Work))
                {
                    AddAddress(builder, addressCoreDataObject, BusinessCardAddressType.Work, 1);
                }
                if (options.IncludedEmailTypes.Contains(BusinessCardEmailType.Default))
                {
                    AddEmail(builder, addressCoreDataObject, BusinessCardEmailType.Default, 5);
                }
                if (options.IncludedPhoneTypes.Contains(BusinessCardPhoneType.Work))
                {
                    AddPhone(builder, addressCoreDataObject, BusinessCardPhoneType.Work, 10);
                }
                if (options.IncludedFaxTypes.Contains(BusinessCardPhoneType.Work))
                {
                    AddFax(builder, addressCoreDataObject, BusinessCardPhoneType.Work, 5);
                }
                if (options.IncludedUrlTypes.Contains(BusinessCardUrlType.Work))
                {
                    AddUrl(builder, addressCoreDataObject, BusinessCardUrlType.Work, 1);
                }
            }
            else
            {
                // Every name part is added unconditionally. Missing fields arrive as empty
                // strings, not null, because GetStringFieldValue substitutes string.Empty.
                builder = new BusinessCardBuilder(BusinessCardType.Individual)
                    .WithSalutation(GetFieldCaption(addressCoreDataObject, FieldNames.Address.AddressTerm), GetStringFieldValue(addressCoreDataObject, FieldNames.Address.AddressTerm))
                    .WithHonorificPrefix(GetFieldCaption(addressCoreDataObject, FieldNames.Address.Title), GetStringFieldValue(addressCoreDataObject, FieldNames.Address.Title))
                    .WithFirstName(GetFieldCaption(addressCoreDataObject, FieldNames.Address.ChristianName), GetStringFieldValue(addressCoreDataObject, FieldNames.Address.ChristianName))
                    .WithLastNamePrefix(GetFieldCaption(addressCoreDataObject, FieldNames.Address.NamePrefix), GetStringFieldValue(addressCoreDataObject, FieldNames.Address.NamePrefix))
                    .WithLastName(GetFieldCaption(addressCoreDataObject, FieldNames.Address.Name), GetStringFieldValue(addressCoreDataObject, FieldNames.Address.Name));

                if (options.IncludeCompanyName)
                {
                    builder.WithCompanyName(GetFieldCaption(addressCoreDataObject, FieldNames.Address.CompanyName), GetStringFieldValue(addressCoreDataObject, FieldNames.Address.CompanyName));
                }
                if (options.IncludeDepartment)
                {
                    builder.WithDepartment(GetFieldCaption(addressCoreDataObject, FieldNames.Address.Department), GetStringFieldValue(addressCoreDataObject, FieldNames.Address.Department));
                }
                if (options.IncludeTitle)
                {
                    builder.WithTitle(GetFieldCaption(addressCoreDataObject, FieldNames.Address.Function), GetStringFieldValue(addressCoreDataObject, FieldNames.Address.Function));
                }

                // Each requested type is mapped to a slot, e.g. Home gives 3, so Street, Town,
                // State, Zip, Country and POBox index 3 are read. An enum value missing from the
                // switch throws BusinessCardCreationException partway through building.
                foreach (BusinessCardAddressType type in options.IncludedAddressTypes)
                {
                    AddAddress(builder, addressCoreDataObject, type, GetContactAddressIndex(type));
                }
                foreach (BusinessCardEmailType type in options.IncludedEmailTypes)
                {
                    AddEmail(builder, addressCoreDataObject, type, GetContactEmailIndex(type));
                }
                foreach (BusinessCardPhoneType type in options.IncludedPhoneTypes)
                {
                    AddPhone(builder, addressCoreDataObject, type, GetContactPhoneIndex(type));
                }
                foreach (BusinessCardPhoneType type in options.IncludedFaxTypes)
                {
                    AddFax(builder, addressCoreDataObject, type, GetContactFaxIndex(type));
                }
                foreach (BusinessCardUrlType type in options.IncludedUrlTypes)
                {
                    AddUrl(builder, addressCoreDataObject, type, GetContactUrlIndex(type));
                }
                if (options.IncludeBirthday)
                {
                    // A null birthday skips the entry entirely, even when IncludeBirthday is set.
                    DateTime? dob = GetDateTimeFieldValue(addressCoreDataObject, FieldNames.Address.Birthday);
                    if (dob.HasValue)
                    {
                        builder.WithBirthday(GetFieldCaption(addressCoreDataObject, FieldNames.Address.Birthday), dob.Value);
                    }
                }
            }

            // Runs after both branches, so companies and individuals share the same image
            // handling.
            if (options.IncludeImage)
            {
                await AddAddressImageAsync(builder, addressCoreDataObject, cancellationToken);
            }

            // Applies to both card types. Without a check date the card gets no revision.
            DateTime? addressCheckDate = GetDateTimeFieldValue(addressCoreDataObject, FieldNames.Address.AddressCheckDate);

            if (addressCheckDate.HasValue)
            {
                builder.WithRevision(addressCheckDate.Value);
            }

            return builder.Build();
        }

        /// <summary>
        /// Maps address types to field slots: Work to 1 and Home to 3. These slots also select the
        /// captions in GetAddressCaption.
        /// </summary>
        private int GetContactAddressIndex(BusinessCardAddressType type)
        {
            switch (type)
            {
                case BusinessCardAddressType.Work: return 1;
                case BusinessCardAddressType.Home: return 3;
                default: throw new BusinessCardCreationException($"Unknown address type {type}");
            }
        }

        /// <summary>
        /// Maps email types to slots 1, 2 and 3. The company branch bypasses this and uses slot 5
        /// for Default.
        /// </summary>
        private int GetContactEmailIndex(BusinessCardEmailType type)
        {
            switch (type)
            {
                case BusinessCardEmailType.Default: return 1;
                case BusinessCardEmailType.Work: return 2;
                case BusinessCardEmailType.Home: return 3;
                default: throw new BusinessCardCreationException($"Unknown email type {type}");
            }
        }

        /// <summary>
        /// Phone and fax slots differ for the same type: Work is phone slot 4 but fax slot 1, and
        /// Home is phone slot 7 but fax slot 4.
        /// </summary>
        private int GetContactPhoneIndex(BusinessCardPhoneType type)
        {
            switch (type)
            {
                case BusinessCardPhoneType.Mobile: return 2;
                case BusinessCardPhoneType.Work: return 4;
                case BusinessCardPhoneType.Home: return 7;
                default: throw new BusinessCardCreationException($"Unknown phone type {type}");
            }
        }

        /// <summary>
        /// Fax slots for the individual branch. The company branch instead uses fax slot 5 for
        /// Work.
        /// </summary>
        private int GetContactFaxIndex(BusinessCardPhoneType type)
        {
            switch (type)
            {
                case BusinessCardPhoneType.Work: return 1;
                case BusinessCardPhoneType.Mobile: return 2;
                case BusinessCardPhoneType.Home: return 4;
                default: throw new BusinessCardCreationException($"Unknown fax type {type}");
            }
        }

        /// <summary>
        /// Url slots: Work 1 and Home 5. The company branch uses slot 1 directly.
        /// </summary>
        private int GetContactUrlIndex(BusinessCardUrlType type)
        {
            switch (type)
            {
                case BusinessCardUrlType.Work: return 1;
                case BusinessCardUrlType.Home: return 5;
                default: throw new BusinessCardCreationException($"Unknown url type {type}");
            }
        }

        /// <summary>
        /// Reads the six address fields at the given slot and adds an address when at least one of
        /// them is non-empty. Example: only POBox set at slot 3 still yields a Home address with
        /// empty street, locality, postcode, state and country.
        /// </summary>
        private void AddAddress(BusinessCardBuilder builder, ICoreDataObject addressCoreDataObject, BusinessCardAddressType type, int fieldIndex)
        {
            string street = GetStringFieldValue(addressCoreDataObject, FieldNames.Address.Street.Index(fieldIndex));
            string locality = GetStringFieldValue(addressCoreDataObject, FieldNames.Address.Town.Index(fieldIndex));
            string state = GetStringFieldValue(addressCoreDataObject, FieldNames.Address.State.Index(fieldIndex));
            string postCode = GetStringFieldValue(addressCoreDataObject, FieldNames.Address.Zip.Index(fieldIndex));
            string isoCountryCode = GetStringFieldValue(addressCoreDataObject, FieldNames.Address.Country.Index(fieldIndex));
            string poBox = GetStringFieldValue(addressCoreDataObject, FieldNames.Address.POBox.Index(fieldIndex));

            if (!string.IsNullOrEmpty(street) ||
                !string.IsNullOrEmpty(locality) ||
                !string.IsNullOrEmpty(state) ||
                !string.IsNullOrEmpty(postCode) ||
                !string.IsNullOrEmpty(isoCountryCode) ||
                !string.IsNullOrEmpty(poBox))
            {
                string country;
                // An empty code skips the lookup. A code the repository cannot resolve is passed
                // on unchanged as the country text.
                if (!string.IsNullOrEmpty(isoCountryCode) &&
                    _countryRepository.TryGetCountryNameFromIsoCode(isoCountryCode, out string resolvedCountryName))
                {
                    country = resolvedCountryName;
                }
                else
                {
                    country = isoCountryCode;
                }

                // Unlike the other Add* helpers, the caption comes from the app strings by slot
                // number, not from the field's own caption.
                builder.WithAddress(GetAddressCaption(fieldIndex), type, street, locality, postCode, country, state, poBox);
            }
        }

        /// <summary>
        /// Email, phone, fax and url follow the same pattern. Read one indexed field, add it only
        /// when non-empty, and use that same field's caption.
        /// </summary>
        private void AddEmail(BusinessCardBuilder builder, ICoreDataObject addressCoreDataObject, BusinessCardEmailType type, int fieldIndex)
        {
            FieldName fieldName = FieldNames.Address.Email.Index(fieldIndex);
            string email = GetStringFieldValue(addressCoreDataObject, fieldName);
            if (!string.IsNullOrEmpty(email))
            {
                builder.WithEmail(GetFieldCaption(addressCoreDataObject, fieldName), type, email);
            }
        }

        private void AddPhone(BusinessCardBuilder builder, ICoreDataObject addressCoreDataObject, BusinessCardPhoneType type, int fieldIndex)
        {
            FieldName fieldName = FieldNames.Address.Phone.Index(fieldIndex);
            string phone = GetStringFieldValue(addressCoreDataObject, fieldName);
            if (!string.IsNullOrEmpty(phone))
            {
                builder.WithPhoneNumber(GetFieldCaption(addressCoreDataObject, fieldName), type, phone);
            }
        }

        private void AddFax(BusinessCardBuilder builder, ICoreDataObject addressCoreDataObject, BusinessCardPhoneType type, int fieldIndex)
        {
            FieldName fieldName = FieldNames.Address.Fax.Index(fieldIndex);
            string fax = GetStringFieldValue(addressCoreDataObject, fieldName);
            if (!string.IsNullOrEmpty(fax))
            {
                builder.WithFaxNumber(GetFieldCaption(addressCoreDataObject, fieldName), type, fax);
            }
        }

        private void AddUrl(BusinessCardBuilder builder, ICoreDataObject addressCoreDataObject, BusinessCardUrlType type, int fieldIndex)
        {
            FieldName fieldName = FieldNames.Address.Website.Index(fieldIndex);
            string url = GetStringFieldValue(addressCoreDataObject, fieldName);
            if (!string.IsNullOrEmpty(url))
            {
                builder.WithUrl(GetFieldCaption(addressCoreDataObject, fieldName), type, url);
            }
        }

        /// <summary>
        /// Slots outside 1 to 3 get an empty caption instead of throwing.
        /// </summary>
        private string GetAddressCaption(int index)
        {
            switch (index)
            {
                case 1: return _appSpecificStrings.Addres1Caption;
                case 2: return _appSpecificStrings.Addres2Caption;
                case 3: return _appSpecificStrings.Addres3Caption;
                default: return string.Empty;
            }
        }

        private string GetFieldCaption(ICoreDataObject coreDataObject, FieldName fieldName)
        {
            // A field without a caption yields an empty string, so the builder never receives null
            // captions.
            return coreDataObject[fieldName].Caption ?? string.Empty;
        }

        private string GetStringFieldValue(ICoreDataObject coreDataObject, FieldName fieldName)
        {
            // Null values become empty strings, which is why callers test with IsNullOrEmpty
            // rather than null.
            return coreDataObject[fieldName].GetValue<string>() ?? string.Empty;
        }

        private DateTime? GetDateTimeFieldValue(ICoreDataObject coreDataObject, FieldName fieldName)
        {
            // Nullable read, so an unset date comes back as null and callers check HasValue.
            return coreDataObject[fieldName].GetValue<DateTime?>();
        }

        private async Task AddAddressImageAsync(BusinessCardBuilder builder, ICoreDataObject addressCoreDataObject, CancellationToken cancellationToken)
        {
            // Skips the backend call when the address reports no image.
            if (!AddressUtil.HasImage(addressCoreDataObject))
            {
                return;
            }
            // A NotFoundException from the download leaves the card without an image and lets
            // creation continue. Other failures are handled in the catches below.
            try
            {
                // Requests the image by the object's GGUID, passing 256. The response is disposed
                // only after its stream has been fully written to the file.
                using (LorleRix.Backend.Rest.BinaryResponse response = await _backend.GetUserImage(addressCoreDataObject.GGUID, new int?(256), cancellationToken))
                {
                    ICrossPlatformFile file = CreateAddressImageFile(response.ContentType);
                    // The stream is copied before WithImage so the builder gets a file that
                    // already holds the content.
                    await file.WriteStreamAsync(response.Stream, cancellationToken);
                    builder.WithImage(file);
                }
            }
            catch (NotFoundException)
            {
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown as is, so the general catch below does not wrap it.
                throw;
            }
            catch (Exception e)
            {
                // Any other error is wrapped, keeping the cause as the inner exception.
                throw new BusinessCardCreationImageLoadingException("Failed to add the address image", e);
            }
        }

        /// <summary>
        /// Derives a file name from the MIME type. If the lookup yields extension png the name is
        /// image.png, and an unknown type gives plain image with no extension.
        /// </summary>
        private ICrossPlatformFile CreateAddressImageFile(ContentType contentType)
        {
            string fileName;
            if (MimeTypes.TryGetExtensionForMimeType(contentType.MimeType, out string extension))
            {
                fileName = $"image.{extension}";
            }
            else
            {
                fileName = "image";
            }
            // The content type is passed along with the name when the temporary file is obtained.
            return _storageItemRepository.GetTemporaryFile(fileName, contentType);
        }
    }
}
