
/*
 * Maps readable property names to the column name strings used for each kind of record, grouped in
 * nested structs and returned as FieldName or IndexedFieldName values. Most members return a fixed
 * string literal, which is converted to FieldName by a user-defined implicit conversion each time
 * the member is read; nothing is cached. Some members get their name from an
 * IProductSpecificNamesRepository that is kept in one static field shared by every group. A caller
 * must assign that repository through the public setter before reading any of those members, and
 * the checked getter throws NameRepositoryNotInitializedException when it has not been set. The
 * nested structs hold only static members, so they work as named groups and are never used as
 * values.
 */
namespace LorleRix.DomainEntity
{
    public static partial class FieldNames
    {
        /// <summary>
        /// Only the ProductSpecificNamesRepository setter assigns this field, so it stays null
        /// until a caller sets that property. A few members below read this field directly instead
        /// of going through the checked getter. Those are Address.ImageGuid, Address.Branch,
        /// Product.QuantityUnit, Task.End, Task.Start and OpportunityPosition.QuantityUnit. If no
        /// repository is set, reading them fails with a NullReferenceException, not
        /// NameRepositoryNotInitializedException.
        /// </summary>
        private static IProductSpecificNamesRepository _productSpecificNamesRepository;

        /// <summary>
        /// Outside code can set the repository but cannot read it, because the getter is private.
        /// The nested structs can still call the getter, since nested types may use the private
        /// members of the class that contains them. None of the members stores the name it
        /// receives, so each read asks whichever repository is current. Setting a new one changes
        /// every later repository-backed result at once.
        /// </summary>
        public static IProductSpecificNamesRepository ProductSpecificNamesRepository
        {
            // The guard turns a missing setup step into a named exception at the first
            // repository-backed lookup. For example, reading Address.Gender before anything
            // assigns the repository throws NameRepositoryNotInitializedException here, not a
            // NullReferenceException inside the member.
            private get
            {
                if (_productSpecificNamesRepository == null)
                {
                    throw new NameRepositoryNotInitializedException();
                }

                return _productSpecificNamesRepository;
            }
            // The setter does not check its value, so assigning null is accepted. After that,
            // every read through the checked getter throws again until a non-null repository is
            // set.
            set { _productSpecificNamesRepository = value; }
        }

        /// <summary>
        /// These top-level names are not tied to one kind of record. Several groups below reuse
        /// them, either by referring to them or by repeating the same text. Each getter converts
        /// the literal on every read, so changing a literal here affects only the members that
        /// refer to that property, not the groups that repeat the text.
        /// </summary>
        public static FieldName Gguid { get { return "GGUID"; } }
        public static FieldName GwsStatus { get { return "GWSSTATUS"; } }
        public static FieldName GwsType { get { return "GWSTYPE"; } }
        public static FieldName ForeignEditPermission { get { return "FOREIGNEDITPERMISSION"; } }
        /// <summary>
        /// The text "CAPTION" appears again in SmartSearch.Caption and MyDay.Caption, and
        /// "DESCRIPTION" again in Product.Description and MyDay.Description. Those are separate
        /// literals, so editing one does not change the others.
        /// </summary>
        public static FieldName DefaultCaption { get { return "CAPTION"; } }
        public static FieldName DefaultDescription { get { return "DESCRIPTION"; } }
        public static FieldName DefaultIcon { get { return "ICON"; } }
        /// <summary>
        /// Dossier.Keyword repeats the literal "KEYWORD" instead of referring to this property.
        /// </summary>
        public static FieldName Keyword { get { return "KEYWORD"; } }
        public static FieldName Notes2 { get { return "NOTES2"; } }
        public static FieldName GwNotesFormat { get { return "GWNOTESFORMAT"; } }
        public static FieldName Notes2Format { get { return "NOTES2FORMAT"; } }
        /// <summary>
        /// PhoneCall, TimeRecord and Appointment read StartDt and EndDt through their own Start and
        /// End members, so editing this text changes all three groups. Project declares its own
        /// StartDt and EndDt, which hide these two inside Project and map to different text.
        /// </summary>
        public static FieldName StartDt { get { return "START_DT"; } }
        public static FieldName EndDt { get { return "END_DT"; } }
        /// <summary>
        /// Appointment.Duration forwards to this property through an explicit FieldNames qualifier.
        /// </summary>
        public static FieldName Duration { get { return "DURATION"; } }
        /// <summary>
        /// The property name and the column text differ here, because Currency maps to
        /// "CURRENCYNAT". ProductCurrency.Currency maps to plain "CURRENCY", so the two are
        /// different columns even though the members share a name.
        /// </summary>
        public static FieldName Currency { get { return "CURRENCYNAT"; } }
        public static FieldName InsertUser { get { return "INSERTUSER"; } }
        public static FieldName InsertTimestamp { get { return "INSERTTIMESTAMP"; } }
        public static FieldName UpdateUser { get { return "UPDATEUSER"; } }
        public static FieldName UpdateTimestamp { get { return "UPDATETIMESTAMP"; } }
        public static FieldName InsertSummary { get { return "INSERTSUMMARY"; } }
        public static FieldName UpdateSummary { get { return "UPDATESUMMARY"; } }
        public static FieldName Tags { get { return "TAGS"; } }
        public static FieldName IsSystemUncommitted { get { return "ISSYSTEMUNCOMMITTED"; } }
        public static FieldName IsSystemDuplicatable { get { return "ISSYSTEMDUPLICATABLE"; } }

        /// <summary>
        /// Address mixes three kinds of members: plain fixed names, IndexedFieldName values built
        /// from a base name and a number, and names taken from the repository. Eight members go
        /// through the checked getter: Gender, StandardAddressIndex, StandardEmailIndex,
        /// StandardPhoneIndex, PermittedContactMethod, POBoxTown, KeepSynchronized and Deactivated.
        /// ImageGuid and Branch read the backing field directly.
        /// </summary>
        public struct Address
        {
            /// <summary>
            /// Nine constructions share this constant as their second argument: Country, Street,
            /// Zip, Town, State, Suburb, POBox, POBoxZip and POBoxTown. Changing it changes all
            /// nine together. Email, Fax, Phone, PhoneId, Website and InstantMessaging pass their
            /// own literals and are not affected.
            /// </summary>
            private const int MAX_ADDRESS_INDEX = 3;

            public static FieldName Name { get { return "NAME"; } }
            public static FieldName ChristianName { get { return "CHRISTIANNAME"; } }
            public static FieldName NamePrefix { get { return "GWNAMEPREFIX"; } }
            /// <summary>
            /// This member reads through the checked getter, so it throws
            /// NameRepositoryNotInitializedException until a repository is set. After that it
            /// returns whatever the repository's AddressGender yields at that moment.
            /// </summary>
            public static FieldName Gender { get { return ProductSpecificNamesRepository.AddressGender; } }
            public static FieldName AddressLetter { get { return "ADDRESSLETTER"; } }
            public static FieldName AddressTerm { get { return "ADDRESSTERM"; } }
            public static FieldName FullName { get { return "FULLNAME"; } }
            public static FieldName CompanyName { get { return "COMPNAME"; } }
            public static FieldName CompanyName2 { get { return "COMPNAME2"; } }
            /// <summary>
            /// A new IndexedFieldName is built from the base text and MAX_ADDRESS_INDEX on each
            /// read. What the object does with the number is decided by IndexedFieldName, not by
            /// this class.
            /// </summary>
            public static IndexedFieldName Country { get { return new IndexedFieldName("COUNTRY", MAX_ADDRESS_INDEX); } }
            /// <summary>
            /// Email, Fax and Website each pass 5, InstantMessaging passes 6, and Phone and PhoneId
            /// pass 10. Each of these is a separate literal, so changing one changes nothing else.
            /// </summary>
            public static IndexedFieldName Email { get { return new IndexedFieldName("MAILFIELDSTR", 5); } }
            /// <summary>
            /// StandardAddressIndex and StandardEmailIndex are declared as FieldName, while
            /// StandardPhoneIndex is declared as IndexedFieldName. All three are fetched from the
            /// repository on every read.
            /// </summary>
            public static FieldName StandardAddressIndex { get { return ProductSpecificNamesRepository.AddressStandardAddressIndex; } }
            public static FieldName StandardEmailIndex { get { return ProductSpecificNamesRepository.AddressStandardEmailIndex; } }
            /// <summary>
            /// This member takes the repository's value as it is and builds no IndexedFieldName
            /// locally. The number it carries therefore comes from the repository, not from
            /// MAX_ADDRESS_INDEX or a literal here.
            /// </summary>
            public static IndexedFieldName StandardPhoneIndex { get { return ProductSpecificNamesRepository.AddressStandardPhoneIndex; } }
            public static FieldName PermittedContactMethod { get { return ProductSpecificNamesRepository.PermittedContactMethod; } }
            public static IndexedFieldName Fax { get { return new IndexedFieldName("FAXFIELDSTR", 5); } }
            public static IndexedFieldName Phone { get { return new IndexedFieldName("PHONEFIELDSTR", 10); } }
            /// <summary>
            /// PhoneId and Phone both pass 10, but as two independent literals. To keep them equal
            /// after an edit, both lines must be changed.
            /// </summary>
            public static IndexedFieldName PhoneId { get { return new IndexedFieldName("PHONEID", 10); } }
            public static IndexedFieldName Street { get { return new IndexedFieldName("STREET", MAX_ADDRESS_INDEX); } }
            public static IndexedFieldName Zip { get { return new IndexedFieldName("ZIP", MAX_ADDRESS_INDEX); } }
            public static IndexedFieldName Town { get { return new IndexedFieldName("TOWN", MAX_ADDRESS_INDEX); } }
            public static IndexedFieldName State { get { return new IndexedFieldName("GWSTATE", MAX_ADDRESS_INDEX); } }
            public static IndexedFieldName Suburb { get { return new IndexedFieldName("SUBURB", MAX_ADDRESS_INDEX); } }
            public static IndexedFieldName POBox { get { return new IndexedFieldName("POBOX", MAX_ADDRESS_INDEX); } }
            public static IndexedFieldName POBoxZip { get { return new IndexedFieldName("POBOXZIP", MAX_ADDRESS_INDEX); } }
            /// <summary>
            /// Both sources are used here: the base name comes from the repository's PostalBoxTown
            /// and the number from MAX_ADDRESS_INDEX. This member therefore throws when no
            /// repository is set, while its siblings POBox and POBoxZip keep working without one.
            /// </summary>
            public static IndexedFieldName POBoxTown { get { return new IndexedFieldName(ProductSpecificNamesRepository.PostalBoxTown, MAX_ADDRESS_INDEX); } }
            public static IndexedFieldName Website { get { return new IndexedFieldName("WWWFIELDSTR", 5); } }
            public static IndexedFieldName InstantMessaging { get { return new IndexedFieldName("IMFIELDSTR", 6); } }
            public static FieldName InHouseZip { get { return "INHOUSEZIP"; } }
            /// <summary>
            /// KeepSynchronized and Deactivated go through the checked getter, so they throw the
            /// named exception until the repository is assigned.
            /// </summary>
            public static FieldName KeepSynchronized { get { return ProductSpecificNamesRepository.AddressKeepSynchronized; } }
            public static FieldName Deactivated { get { return ProductSpecificNamesRepository.Deactivated; } }
            public static FieldName PrimaryOrganisation { get { return "PRIMARYORGANISATION"; } }
            public static FieldName PriceList { get { return "PRICELIST"; } }
            public static FieldName RebateList { get { return "REBATELIST"; } }
            public static FieldName IsCompany { get { return "GWISCOMPANY"; } }
            public static FieldName IsContact { get { return "GWISCONTACT"; } }
            public static FieldName IsOrganisation { get { return "ISORGANISATION"; } }
            public static FieldName Function { get { return "FUNCTION"; } }
            public static FieldName Title { get { return "TITLE"; } }
            public static FieldName Birthday { get { return "BIRTHDAY"; } }
            public static FieldName Department { get { return "DEPARTMENT"; } }
            /// <summary>
            /// This member reads _productSpecificNamesRepository directly and skips the checked
            /// getter. Before a repository is set, this access throws a NullReferenceException, not
            /// NameRepositoryNotInitializedException. Branch below behaves the same way.
            /// </summary>
            public static FieldName ImageGuid { get { return _productSpecificNamesRepository.AddressImageGuid; } }
            public static FieldName ImagePath { get { return "IMAGEPATH"; } }
            public static FieldName BlockedForSupport { get { return "HDBLOCKEDFORSUPPORT"; } }
            public static FieldName EbidNumber { get { return "EBIDNUMBER"; } }
            public static FieldName EbidStatus { get { return "EBIDSTATUS"; } }
            public static FieldName RegistrationNumber { get { return "REGISTRATIONNUMBER"; } }
            public static FieldName RegistrationCourt { get { return "REGISTRATIONCOURT"; } }
            public static FieldName TurnoverTaxId { get { return "TURNOVERTAXID"; } }
            public static FieldName AddressCheckDate { get { return "ADDRESSCHECKDATE"; } }
            public static FieldName Branch { get { return _productSpecificNamesRepository.AddressBranch; } }
            public static FieldName Trustee { get { return "GWTRUSTEE"; } }
        }

        /// <summary>
        /// Every Document member returns a fixed literal and none reads the repository, so this
        /// group works before initialisation.
        /// </summary>
        public struct Document
        {
            public static FieldName ArchiveFile { get { return "ARCHIVEFILE"; } }
            /// <summary>
            /// Type maps to "TYPE", the same text as MyDay.Type, while FileType maps to the
            /// separate column "GWFILETYPE".
            /// </summary>
            public static FieldName Type { get { return "TYPE"; } }
            public static FieldName FileType { get { return "GWFILETYPE"; } }
            public static FieldName AutoVersion { get { return "GWAUTOVERSION"; } }
            public static FieldName Comment { get { return "GWCOMMENT"; } }
            public static FieldName CheckoutUserGuid { get { return "CHECKOUTUSERGUID"; } }
            public static FieldName CheckoutUserDescription { get { return "CHECKOUTUSERDESCRIPTION"; } }
            public static FieldName DocumentSize { get { return "GWDOCUMENTSIZE"; } }
            public static FieldName DocumentTypeWithSize { get { return "DOCUMENTTYPEWITHSIZE"; } }
            public static FieldName FileResource { get { return "FILERESOURCE"; } }
            public static FieldName DocumentDate { get { return "DOCDATE"; } }
        }

        /// <summary>
        /// Every EMail member is a fixed literal. Size maps to "EMAILSIZE" instead of a bare
        /// "SIZE".
        /// </summary>
        public struct EMail
        {
            public static FieldName HasAttachments { get { return "HASATTACHMENTS"; } }
            public static FieldName Subject { get { return "SUBJECT"; } }
            public static FieldName Body { get { return "BODY"; } }
            public static FieldName ContentType { get { return "CONTENTTYPE"; } }
            public static FieldName XFrom { get { return "XFROM"; } }
            public static FieldName Size { get { return "EMAILSIZE"; } }
        }

        /// <summary>
        /// Every Event column text starts with "EV_", which keeps it apart from the
        /// EventRegistration names. For example, Event.Venue is "EV_VENUE", EventRegistration.Venue
        /// is "REG_VENUE", and the two EventNumber members map to "EV_NUMBER" and
        /// "REG_EVENTNUMBER".
        /// </summary>
        public struct Event
        {
            public static FieldName Title { get { return "EV_TITLE"; } }
            public static FieldName Start { get { return "EV_STARTDT"; } }
            public static FieldName End { get { return "EV_ENDDT"; } }
            public static FieldName Venue { get { return "EV_VENUE"; } }
            public static FieldName EventNumber { get { return "EV_NUMBER"; } }
            public static FieldName AllowRegistrationToAppointment { get { return "EV_ALLOWREGTOAPP"; } }
        }

        /// <summary>
        /// Every member here starts with "REG_" except IsAppointmentRegistration, which maps to
        /// "IS_APPOINTMENT_REGISTRATION". Start and End use "REG_START_DT" and "REG_END_DT", not
        /// the top-level StartDt and EndDt.
        /// </summary>
        public struct EventRegistration
        {
            public static FieldName Start { get { return "REG_START_DT"; } }
            public static FieldName End { get { return "REG_END_DT"; } }
            public static FieldName RegistrationState { get { return "REG_REGISTRATIONSTATE"; } }
            public static FieldName RegistrationType { get { return "REG_TYPE"; } }
            public static FieldName EventGuid { get { return "REG_EVENTGUID"; } }
            public static FieldName IsAppointmentRegistration { get { return "IS_APPOINTMENT_REGISTRATION"; } }
            public static FieldName Venue { get { return "REG_VENUE"; } }
            public static FieldName RegistrationKeyword { get { return "REG_KEYWORD"; } }
            public static FieldName EventNumber { get { return "REG_EVENTNUMBER"; } }
            public static FieldName RegistrationDate { get { return "REG_REGISTRATIONDATE"; } }
            /// <summary>
            /// The three link members map to texts ending in "_LINK", as do
            /// PhoneCall.CustomerShortInfoLink and Task.CustomerLink.
            /// </summary>
            public static FieldName RegisteredPersonLink { get { return "REG_ADDSHORTINFO_LINK"; } }
            public static FieldName RegisteringPersonLink { get { return "REG_REGSHORTINFO_LINK"; } }
            public static FieldName BillToPartyLink { get { return "REG_PAYSHORTINFO_LINK"; } }
        }

        /// <summary>
        /// Every Holiday member is a fixed literal. The three NoCalculate members differ only in
        /// their two-letter suffix.
        /// </summary>
        public struct Holiday
        {
            public static FieldName Type { get { return "PRCSHOLSTYLE"; } }
            public static FieldName NoCalculateSa { get { return "NOCALCULATESA"; } }
            public static FieldName NoCalculateSo { get { return "NOCALCULATESO"; } }
            public static FieldName NoCalculateHo { get { return "NOCALCULATEHO"; } }
            public static FieldName PermissionStatus { get { return "CASTWPERMISSIONSTATUS"; } }
            public static FieldName DurationManual { get { return "GWDURATIONMANUAL"; } }
        }

        /// <summary>
        /// Start and End refer to the bare names StartDt and EndDt. PhoneCall declares no member
        /// with those names, so they resolve to the top-level FieldNames.StartDt ("START_DT") and
        /// FieldNames.EndDt ("END_DT").
        /// </summary>
        public struct PhoneCall
        {
            public static FieldName Start { get { return StartDt; } }
            public static FieldName End { get { return EndDt; } }
            public static FieldName CustomerShortInfo { get { return "CUSTOMERSHORTINFO"; } }
            public static FieldName CustomerShortInfoLink { get { return "CUSTOMERSHORTINFO_LINK"; } }
            public static FieldName DialledNumber { get { return "DIALLEDNUMBER"; } }
            /// <summary>
            /// State maps to "STATE" and Status maps to "STATUS", which are two separate columns.
            /// The text "STATUS" also appears in Receipt.Status and Lead.Status.
            /// </summary>
            public static FieldName State { get { return "STATE"; } }
            public static FieldName Status { get { return "STATUS"; } }
            public static FieldName Direction { get { return "DIRECTION"; } }
        }

        /// <summary>
        /// QuantityUnit is the only Product member that depends on the repository, and it reads the
        /// backing field directly.
        /// </summary>
        public struct Product
        {
            public static FieldName ItdParentProductGuid { get { return "ITDPARENTPRODUCTGUID"; } }
            public static FieldName ProductManager { get { return "PRODMANAGER"; } }
            public static FieldName Deputy { get { return "PRODMANAGERDEPUTY"; } }
            public static FieldName ProductGroupName { get { return "PRODUCTGROUP"; } }
            public static FieldName ProductGroupGuid { get { return "PRODUCTGROUPGUID"; } }
            public static FieldName Price { get { return "PRICE"; } }
            public static FieldName PurchasePrice { get { return "PURCHASEPRICE"; } }
            /// <summary>
            /// Description repeats the text of the top-level DefaultDescription, "DESCRIPTION", as
            /// its own literal.
            /// </summary>
            public static FieldName Description { get { return "DESCRIPTION"; } }
            public static FieldName TechnicalDetail { get { return "TECHNICALDESCRIPTION"; } }
            public static FieldName CustomerBenefit { get { return "CUSTOMERBENEFIT"; } }
            /// <summary>
            /// This member reads the backing field directly, so it throws a NullReferenceException,
            /// not the named exception, when no repository is set.
            /// </summary>
            public static FieldName QuantityUnit { get { return _productSpecificNamesRepository.ProductQuantityUnit; } }
            public static FieldName Number { get { return "BPRNUMBER"; } }
            public static FieldName BillingType { get { return "BILLINGTYPE"; } }
            public static FieldName AvailableFrom { get { return "AVAILABLEFROM"; } }
            public static FieldName AvailableUntil { get { return "AVAILABLEUNTIL"; } }
            public static FieldName ItdActive { get { return "ITDACTIVE"; } }
            public static FieldName Section { get { return "GWSECTION"; } }
        }

        /// <summary>
        /// ProductCurrency repeats the texts of Product.Price and Product.PurchasePrice. Only
        /// Currency differs from the top-level Currency, mapping to "CURRENCY" instead of
        /// "CURRENCYNAT".
        /// </summary>
        public struct ProductCurrency
        {
            public static FieldName Currency { get { return "CURRENCY"; } }
            public static FieldName Price { get { return "PRICE"; } }
            public static FieldName PurchasePrice { get { return "PURCHASEPRICE"; } }
        }

        public struct ProductGroup
        {
            public static FieldName BgpNumber { get { return "BGPNUMBER"; } }
        }

        /// <summary>
        /// ProductGuid, Version and VersionGuid repeat the texts used in ProductVersion and Task,
        /// and CustomerLink matches ServiceAgreement.CustomerLink.
        /// </summary>
        public struct ProductUsage
        {
            public static FieldName Product { get { return "PRODUCT"; } }
            public static FieldName ProductLink { get { return "PRODUCT_LINK"; } }
            public static FieldName ProductGuid { get { return "PRODUCTGUID"; } }
            public static FieldName SerialNumber { get { return "SERIALNUMBER"; } }
            public static FieldName ServiceAgreementLink { get { return "SERVICEAGREEMENT_LINK"; } }
            public static FieldName CustomerLink { get { return "CUSTOMER_LINK"; } }
            public static FieldName CompanyGuid { get { return "COMPANYGUID"; } }
            public static FieldName MaintenanceEnd { get { return "MAINTENANCEEND"; } }
            public static FieldName Version { get { return "VERSION"; } }
            public static FieldName VersionGuid { get { return "VERSIONGUID"; } }
        }

        /// <summary>
        /// ProductVersion's PositionNumber maps to the short text "POSNO".
        /// </summary>
        public struct ProductVersion
        {
            public static FieldName ProductGuid { get { return "PRODUCTGUID"; } }
            public static FieldName Version { get { return "VERSION"; } }
            public static FieldName NotSupported { get { return "NOTSUPPORTED"; } }
            public static FieldName PositionNumber { get { return "POSNO"; } }
        }

        /// <summary>
        /// Receipt.Number maps to "BVRNUMBER" while Product.Number maps to "BPRNUMBER", so the two
        /// are different columns despite the shared property name.
        /// </summary>
        public struct Receipt
        {
            public static FieldName Status { get { return "STATUS"; } }
            public static FieldName StatisticFactor { get { return "STATISTICFACTOR"; } }
            public static FieldName VoucherDate { get { return "VOUCHERDATE"; } }
            public static FieldName Number { get { return "BVRNUMBER"; } }
            public static FieldName IsEasyInvoiceVoucher { get { return "ISEASYINVOICEVOUCHER"; } }
            public static FieldName TotalNetAmount { get { return "TOTALNETTOAMOUNT"; } }
        }

        /// <summary>
        /// ReceiptGuid and Position map to "VOUCHERGUID" and "VOUCHERPOS". A search by the property
        /// name will not find the column text.
        /// </summary>
        public struct ReceiptPosition
        {
            public static FieldName OptionalPosition { get { return "OPTIONALPOSITION"; } }
            public static FieldName Position { get { return "VOUCHERPOS"; } }
            public static FieldName ProductGuid { get { return "PRODUCTGUID"; } }
            public static FieldName ReceiptGuid { get { return "VOUCHERGUID"; } }
        }

        public struct ServiceAgreement
        {
            public static FieldName ServiceLevel { get { return "SERVICELEVEL"; } }
            /// <summary>
            /// This uses the same text as ProductUsage.CustomerLink, "CUSTOMER_LINK", while
            /// Task.CustomerLink uses a different text.
            /// </summary>
            public static FieldName CustomerLink { get { return "CUSTOMER_LINK"; } }
        }

        public struct Todo
        {
            public static FieldName ControllerGuid { get { return "GWCONTROLLERGUID"; } }
            public static FieldName IsControlled { get { return "GWISCONTROLLED"; } }
        }

        /// <summary>
        /// End and Start are the only Task members that depend on the repository, and both read the
        /// backing field directly. Every other member is a fixed literal.
        /// </summary>
        public struct Task
        {
            public static FieldName Ticket { get { return "TICKET"; } }
            public static FieldName Priority { get { return "GWSPRIORITY"; } }
            public static FieldName TicketType { get { return "GWSTICKETTYPE"; } }
            public static FieldName ErrorCause { get { return "GWSFEHLERURSACHE"; } }
            public static FieldName Team { get { return "TICKETGROUPNAME"; } }
            public static FieldName TeamSuggestions { get { return "TEAM_SUGGESTIONS"; } }
            public static FieldName Employee { get { return "TICKETUSERNAME"; } }
            public static FieldName EmployeeSuggestions { get { return "TEAM_MEMBERS_SUGGESTIONS"; } }
            public static FieldName ResponsibleTeam { get { return "LEVEL1GROUPNAME"; } }
            public static FieldName ResponsibleTeamSuggestions { get { return "HANDOVER_TEAMS_SUGGESTIONS"; } }
            public static FieldName ResponsibleEmployee { get { return "LEVEL1USER"; } }
            public static FieldName ResponsibleEmployeeSuggestions { get { return "HANDOVER_TEAM_MEMBERS_SUGGESTIONS"; } }
            /// <summary>
            /// Before a repository is set, End and Start below fail with a NullReferenceException,
            /// not with NameRepositoryNotInitializedException.
            /// </summary>
            public static FieldName End { get { return _productSpecificNamesRepository.TaskEnd; } }
            public static FieldName Start { get { return _productSpecificNamesRepository.TaskStart; } }
            public static FieldName Communication { get { return "GWTICKETCOMMUNICATION"; } }
            public static FieldName Section { get { return "ITDSECTION"; } }
            public static FieldName Version { get { return "VERSION"; } }
            public static FieldName VersionGuid { get { return "VERSIONGUID"; } }
            /// <summary>
            /// Task.CustomerLink maps to a different text from the CustomerLink members in
            /// ServiceAgreement and ProductUsage.
            /// </summary>
            public static FieldName CustomerLink { get { return "ITDKUNDE_LINK"; } }
            public static FieldName Submitter { get { return "ITDMELDER"; } }
            public static FieldName SubmitterLink { get { return "ITDMELDER_LINK"; } }
            public static FieldName ServiceAgreementLink { get { return "SERVICEAGREEMENT_LINK"; } }
            public static FieldName ServiceAgreementGuid { get { return "SAGUID"; } }
            public static FieldName ProductUseLink { get { return "PRODUCTUSAGE_LINK"; } }
            public static FieldName ProductLink { get { return "GWSPRODUCT_LINK"; } }
            public static FieldName ProductGuid { get { return "PRODUCTGUID"; } }
            public static FieldName InternalNotes { get { return "INTNOTES"; } }
            public static FieldName InternalNotesFormatted { get { return "INTNOTESRTF"; } }
            public static FieldName ParentTaskGuid { get { return "PARENTTASKGUID"; } }
            public static FieldName ItdByEffort { get { return "ITDBYEFFORT"; } }
            public static FieldName IsMilestone { get { return "ISMILESTONE"; } }
            /// <summary>
            /// RespondUntil ("TORESPONSETIME"), EscalationTime ("TICKETESCALATIONTIME1") and
            /// ResponseDate ("RESPONSEDATE") are three separate columns. The property names do not
            /// match the column text.
            /// </summary>
            public static FieldName RespondUntil { get { return "TORESPONSETIME"; } }
            public static FieldName EscalationTime { get { return "TICKETESCALATIONTIME1"; } }
            public static FieldName ResponseDate { get { return "RESPONSEDATE"; } }
            public static FieldName AutoNumber { get { return "TSKNUMBER"; } }
            public static FieldName Problem { get { return "ITDPROBLEM"; } }
            public static FieldName Origin { get { return "GWSTICKETORIGIN"; } }
            public static FieldName ActivityType { get { return "ACTIVITYTYPE"; } }
            public static FieldName NotificationSendChanges { get { return "PNSSENDCHANGES"; } }
            public static FieldName Solution { get { return "ITDSOLUTION"; } }
        }

        /// <summary>
        /// Start and End forward to the top-level StartDt and EndDt, the same way PhoneCall and
        /// Appointment do.
        /// </summary>
        public struct TimeRecord
        {
            public static FieldName Start { get { return StartDt; } }
            public static FieldName End { get { return EndDt; } }
            public static FieldName UserGuid { get { return "USERGUID"; } }
            public static FieldName UserName { get { return "USERNAME"; } }
            public static FieldName ActualTime { get { return "REALTIME"; } }
            public static FieldName ChargeTime { get { return "CHARGETIME"; } }
            public static FieldName ChargeableTime { get { return "CHARGEABLETIME"; } }
            /// <summary>
            /// These billing timestamps use "...BILLINGTIMESTAMP", while Expenses uses
            /// "...BILLEDTIMESTAMP". The property names are the same but the texts differ, so the
            /// members cannot be swapped between the groups.
            /// </summary>
            public static FieldName InternalBilledTimestamp { get { return "INTERNALBILLINGTIMESTAMP"; } }
            public static FieldName ExternalBilledTimestamp { get { return "EXTERNALBILLINGTIMESTAMP"; } }
            public static FieldName ExternalBillingUser { get { return "EXTERNALBILLINGUSER"; } }
            /// <summary>
            /// ParentTableName and ParentGuid each have a separate "2" column. Expenses repeats the
            /// first pair's text but has no "2" pair.
            /// </summary>
            public static FieldName ParentTableName { get { return "PARENTTABLENAME"; } }
            public static FieldName ParentTableName2 { get { return "PARENTTABLENAME2"; } }
            public static FieldName ParentGuid { get { return "PARENTGUID"; } }
            public static FieldName ParentGuid2 { get { return "PARENTGUID2"; } }
            public static FieldName ExternalInvoiceSummary { get { return "EXTERNALINVOICESUMMARY"; } }
            public static FieldName ExternalInvoiceUser { get { return "EXTERNALINVOICEUSER"; } }
            public static FieldName ExternalInvoiceTimestamp { get { return "EXTERNALINVOICETIMESTAMP"; } }
            public static FieldName RecordedTime { get { return "RECORDEDTIME"; } }
            public static FieldName ActivityType { get { return "ACTIVITYTYPE"; } }
            public static FieldName DurationOnly { get { return "DURATIONONLY"; } }
            public static FieldName DurationOnlyDate { get { return "DURATIONONLYDATE"; } }
        }

        /// <summary>
        /// Both ResourcePlan members are fixed literals. TimeBudgetRemaining maps to
        /// "ORDERVALUEHOURSREMAINING".
        /// </summary>
        public struct ResourcePlan
        {
            public static FieldName TimeBudgetRemaining { get { return "ORDERVALUEHOURSREMAINING"; } }
            public static FieldName ItdUserName { get { return "ITDUSERNAME"; } }
        }

        public struct Appointment
        {
            /// <summary>
            /// Appointment declares no StartDt or EndDt, so these resolve to the top-level names.
            /// </summary>
            public static FieldName Start { get { return StartDt; } }
            public static FieldName End { get { return EndDt; } }
            public static FieldName WholeDay { get { return "WHOLEDAY"; } }
            /// <summary>
            /// The FieldNames qualifier is needed here. Inside Appointment, the bare name Duration
            /// would bind to this same property, so the getter would call itself until the stack
            /// overflows.
            /// </summary>
            public static FieldName Duration { get { return FieldNames.Duration; } }
            public static FieldName IsSyncRecord { get { return "ISSYNCRECORD"; } }
            public static FieldName SyncState { get { return "SYNCSTATE"; } }
            public static FieldName OnlineMeetingUrl { get { return "ONLINEMEETINGURL"; } }
            public static FieldName AppType { get { return "APPTYPE"; } }
            public static FieldName SkipNotification { get { return "SKIP_NOTIFICATION"; } }
            public static FieldName IsPartOfEvent { get { return "ISPARTOFEVENT"; } }
            public static FieldName EventName { get { return "EVENTNAME"; } }
            public static FieldName AppointmentGroup { get { return "APP_GROUP"; } }
            /// <summary>
            /// Location maps to "GISDESCRIPTION", not to a text containing "LOCATION".
            /// </summary>
            public static FieldName Location { get { return "GISDESCRIPTION"; } }
            public static FieldName Mandatory { get { return "APP_MANDATORY"; } }
        }

        public struct Opportunity
        {
            /// <summary>
            /// CustomerGuid maps to "ACCOUNTGUID", and CustomerLink has the same text as
            /// Lead.AccountInformationLink.
            /// </summary>
            public static FieldName CustomerGuid { get { return "ACCOUNTGUID"; } }
            public static FieldName CustomerLink { get { return "ACCOUNTINFORMATION_LINK"; } }
            public static FieldName ZaldetorSource { get { return "CASSOURCE"; } }
            public static FieldName ProductPositionsDisplay { get { return "PRODUCTPOSITIONSDISPLAY"; } }
            public static FieldName ProbabilityType { get { return "PROBABILITYTYPE"; } }
            public static FieldName Probability { get { return "PROBABILITY"; } }
            public static FieldName RelativeAmount { get { return "RELATIVEAMOUNT"; } }
            /// <summary>
            /// TotalAmount maps to "OPPTOTALAMOUNT", which is different from RelativeAmount's
            /// "RELATIVEAMOUNT".
            /// </summary>
            public static FieldName TotalAmount { get { return "OPPTOTALAMOUNT"; } }
            public static FieldName PersonInCharge { get { return "PERSONINCHARGE"; } }
            public static FieldName AttorneyInFact { get { return "ATTORNEYINFACT"; } }
        }

        /// <summary>
        /// QuantityUnit is the only OpportunityPosition member that depends on the repository. The
        /// TaxRate members map to texts that do not themselves say "TAXRATE", except TaxRateGuid,
        /// TaxRateType and TaxRatePercentage.
        /// </summary>
        public struct OpportunityPosition
        {
            public static FieldName AdjustedPrice { get { return "ADJUSTEDPRICE"; } }
            public static FieldName Rebate { get { return "REBATE"; } }
            public static FieldName Discount { get { return "DISCOUNT"; } }
            /// <summary>
            /// DiscountAbsolute and DiscountAbsoluteOldName differ only by the final "E"
            /// ("DISCOUNTABSOLUT" versus "DISCOUNTABSOLUTE"). They name two separate columns, so
            /// code must pick the member whose text the record actually has.
            /// </summary>
            public static FieldName DiscountAbsolute { get { return "DISCOUNTABSOLUT"; } }
            public static FieldName DiscountAbsoluteOldName { get { return "DISCOUNTABSOLUTE"; } }
            public static FieldName MarginalReturn { get { return "MARGINALRETURN"; } }
            public static FieldName MarginalReturnRelative { get { return "MARGINALRETURNRELATIVE"; } }
            public static FieldName Quantity { get { return "QUANTITY"; } }
            /// <summary>
            /// This member reads the backing field directly, so it throws a NullReferenceException
            /// before initialisation.
            /// </summary>
            public static FieldName QuantityUnit { get { return _productSpecificNamesRepository.OpportunityPositionQuantityUnit; } }
            public static FieldName TotalPrice { get { return "TOTALPRICE"; } }
            public static FieldName OptionalPosition { get { return "OPTIONALPOSITION"; } }
            public static FieldName IsGroup { get { return "ISGROUP"; } }
            public static FieldName GroupGuid { get { return "GROUPGUID"; } }
            public static FieldName OpportunityGuid { get { return "OPPORTUNITYGUID"; } }
            public static FieldName PositionInGroup { get { return "POSITIONINGROUP"; } }
            public static FieldName ProductGuid { get { return "PRODUCTGUID"; } }
            public static FieldName ProductLink { get { return "PRODUCT_LINK"; } }
            public static FieldName ProductName { get { return "PRODUCTNAME"; } }
            public static FieldName ProductNumber { get { return "PRODUCTNUMBER"; } }
            public static FieldName ProductPrice { get { return "PRODUCTPRICE"; } }
            public static FieldName ProductDescription { get { return "PRODUCTDESCRIPTION"; } }
            public static FieldName TaxRateGuid { get { return "TAXRATEGUID"; } }
            public static FieldName TaxRateType { get { return "TAXRATETYPE"; } }
            /// <summary>
            /// TaxRateCountry is the plain FieldName "COUNTRY", not the indexed Address.Country
            /// built from the same base text. It shares that text with Expenses.Country.
            /// </summary>
            public static FieldName TaxRateCountry { get { return "COUNTRY"; } }
            public static FieldName TaxRateExemptionReason { get { return "EXEMPTIONREASON"; } }
            public static FieldName TaxRatePercentage { get { return "TAXRATEPERCENTAGE"; } }
            public static FieldName TaxRateTotalTaxAmount { get { return "TOTALTAXAMOUNT"; } }
            public static FieldName TaxRateTotalGrossAmount { get { return "TOTALGROSSAMOUNT"; } }
        }

        /// <summary>
        /// Ten Expenses members go through the checked getter: Start, End, ItdUserName,
        /// PriceKmInternal, PriceKmExternal, CountKmEnd, CountKmStart, Private, CountKm and
        /// OvernightStay. They throw NameRepositoryNotInitializedException until the repository is
        /// set. Every other member here is a fixed literal.
        /// </summary>
        public struct Expenses
        {
            public static FieldName BasicType { get { return "BASICTYPE"; } }
            public static FieldName Date { get { return "DATE"; } }
            public static FieldName Start { get { return ProductSpecificNamesRepository.ExpensesStartDate; } }
            public static FieldName End { get { return ProductSpecificNamesRepository.ExpensesEndDate; } }
            /// <summary>
            /// Expenses uses "INTERNALBILLEDTIMESTAMP" and "EXTERNALBILLEDTIMESTAMP", not the
            /// "...BILLINGTIMESTAMP" texts used by TimeRecord.
            /// </summary>
            public static FieldName InternalBilledTimestamp { get { return "INTERNALBILLEDTIMESTAMP"; } }
            public static FieldName InternalBilledUser { get { return "INTERNALBILLEDUSER"; } }
            public static FieldName InternalBilling { get { return "INTERNALBILLING"; } }
            public static FieldName ExternalBilledTimestamp { get { return "EXTERNALBILLEDTIMESTAMP"; } }
            public static FieldName ExternalBilledUser { get { return "EXTERNALBILLEDUSER"; } }
            public static FieldName ExternalBilling { get { return "EXTERNALBILLING"; } }
            public static FieldName Country { get { return "COUNTRY"; } }
            public static FieldName CalculateManually { get { return "CALCULATEMANUALLY"; } }
            public static FieldName ItdUserName { get { return ProductSpecificNamesRepository.ExpensesUserName; } }
            public static FieldName ItdUserId { get { return "ITDUSERID"; } }
            public static FieldName ExpensesType { get { return "EXPENSES_TYPE"; } }
            public static FieldName ExpensesDecription { get { return "EXPENSES_DESCRIPTION"; } }
            public static FieldName InternalGrossSum { get { return "INTERNALBRUTTOSUM"; } }
            public static FieldName GrossCosts { get { return "GROSSCOSTS"; } }
            public static FieldName NetCosts { get { return "NETCOSTS"; } }
            public static FieldName ValueAddedTax { get { return "VALUEADDEDTAX"; } }
            public static FieldName InternalSum { get { return "INTERNALSUM"; } }
            /// <summary>
            /// InternalSumReadOnly and ExternalSumReadOnly map to the "_RO" variants, which are
            /// separate columns from InternalSum and ExternalSum.
            /// </summary>
            public static FieldName InternalSumReadOnly { get { return "INTERNALSUM_RO"; } }
            public static FieldName ExternallyBilled { get { return "EXTERNALBILLED"; } }
            public static FieldName ExternalSum { get { return "EXTERNALSUM"; } }
            public static FieldName ExternalSumReadOnly { get { return "EXTERNALSUM_RO"; } }
            public static FieldName ParentTableName { get { return "PARENTTABLENAME"; } }
            public static FieldName ParentGuid { get { return "PARENTGUID"; } }
            public static FieldName StartDateString { get { return "START_DT_STRING"; } }
            public static FieldName PriceKmInternal { get { return ProductSpecificNamesRepository.ExpensesPriceKmInternal; } }
            public static FieldName PriceKmExternal { get { return ProductSpecificNamesRepository.ExpensesPriceKmExternal; } }
            public static FieldName UsedCar { get { return "USEDCAR"; } }
            public static FieldName CountKmEnd { get { return ProductSpecificNamesRepository.ExpensesCountKmEnd; } }
            public static FieldName CountKmStart { get { return ProductSpecificNamesRepository.ExpensesCountKmStart; } }
            public static FieldName FixedKmToBill { get { return "FIXEDKMTOBILL"; } }
            public static FieldName CarInfoString { get { return "CARINFOSTRING"; } }
            public static FieldName Private { get { return ProductSpecificNamesRepository.ExpensesPrivate; } }
            public static FieldName CountKm { get { return ProductSpecificNamesRepository.ExpensesCountKm; } }
            public static FieldName GwLegacy { get { return "GWLEGACY"; } }
            public static FieldName OvernightStay { get { return ProductSpecificNamesRepository.ExpensesOvernightStay; } }
            public static FieldName CountBreakfast { get { return "COUNTBREAKFAST"; } }
            /// <summary>
            /// GwBreakfastArrival and BreakfastArrival below return the same text, and so do the
            /// other five pairs for breakfast departure and for lunch and dinner arrival and
            /// departure. Either member of a pair reaches the same column. Because each pair is two
            /// separate literals, editing one text without its partner splits them.
            /// </summary>
            public static FieldName GwBreakfastArrival { get { return "GWBREAKFASTARRIVAL"; } }
            public static FieldName GwBreakfastDeparture { get { return "GWBREAKFASTDEPARTURE"; } }
            /// <summary>
            /// Each meal has two columns, a plain count (for example "COUNTBREAKFAST") and a
            /// separate "_COMPUTED" count.
            /// </summary>
            public static FieldName CountBreakfastComputed { get { return "COUNTBREAKFAST_COMPUTED"; } }
            public static FieldName CountLunch { get { return "COUNTLUNCH"; } }
            public static FieldName GwLunchArrival { get { return "GWLUNCHARRIVAL"; } }
            public static FieldName GwLunchDeparture { get { return "GWLUNCHDEPARTURE"; } }
            public static FieldName CountLunchComputed { get { return "COUNTLUNCH_COMPUTED"; } }
            public static FieldName CountDinner { get { return "COUNTDINNER"; } }
            public static FieldName GwDinnerArrival { get { return "GWDINNERARRIVAL"; } }
            public static FieldName GwDinnerDeparture { get { return "GWDINNERDEPARTURE"; } }
            public static FieldName CountDinnerComputed { get { return "COUNTDINNER_COMPUTED"; } }
            public static FieldName BreakfastArrival { get { return "GWBREAKFASTARRIVAL"; } }
            public static FieldName BreakfastDeparture { get { return "GWBREAKFASTDEPARTURE"; } }
            public static FieldName DinnerArrival { get { return "GWDINNERARRIVAL"; } }
            public static FieldName DinnerDeparture { get { return "GWDINNERDEPARTURE"; } }
            public static FieldName LunchArrival { get { return "GWLUNCHARRIVAL"; } }
            public static FieldName LunchDeparture { get { return "GWLUNCHDEPARTURE"; } }
            public static FieldName CateringAllowance { get { return "CATERINGALLOWANCE"; } }
            public static FieldName VatRate { get { return "VATRATE"; } }
            public static FieldName Vehicle { get { return "VEHICLE"; } }
            public static FieldName Revenue { get { return "REVENUE"; } }
            public static FieldName BillingCount { get { return "BILLINGCOUNT"; } }
        }

        /// <summary>
        /// Inside Project, StartDt and EndDt hide the top-level names and map to "STARTDATE" and
        /// "ENDDATE". Code in this struct that needs "START_DT" must write FieldNames.StartDt
        /// explicitly.
        /// </summary>
        public struct Project
        {
            public static FieldName StartDt { get { return "STARTDATE"; } }
            public static FieldName EndDt { get { return "ENDDATE"; } }
            public static FieldName ItdLumpSum { get { return "ITDLUMPSUM"; } }
            public static FieldName BillExpenses { get { return "BILLEXPENSES"; } }
            /// <summary>
            /// FixedKmToBill repeats the text of Expenses.FixedKmToBill as its own literal.
            /// </summary>
            public static FieldName FixedKmToBill { get { return "FIXEDKMTOBILL"; } }
            public static FieldName ProjectOwner { get { return "PROJECTOWNER"; } }
            public static FieldName ProjectDeputy { get { return "PROJECTDEPUTY"; } }
            public static FieldName CustomStatus { get { return "PRJCUSTOMSTATUS"; } }
        }

        /// <summary>
        /// Every Lead member is a fixed literal. The IsCollect, IsConvert and IsQualify flags are
        /// three separate columns.
        /// </summary>
        public struct Lead
        {
            public static FieldName Status { get { return "STATUS"; } }
            public static FieldName SummaryDescription { get { return "SUMMARYDESCRIPTION"; } }
            public static FieldName IsCollect { get { return "ISCOLLECT"; } }
            public static FieldName IsConvert { get { return "ISCONVERT"; } }
            public static FieldName IsQualify { get { return "ISQUALIFY"; } }
            public static FieldName AddressInfo { get { return "ADDRESSINFO"; } }
            public static FieldName BusinessCardFrontLink { get { return "BCARDFRONT_LINK"; } }
            public static FieldName BusinessCardBackLink { get { return "BCARDBACK_LINK"; } }
            public static FieldName AccountInformationLink { get { return "ACCOUNTINFORMATION_LINK"; } }
            public static FieldName Owner { get { return "LEADOWNER"; } }
            public static FieldName AcquireUser { get { return "ACQUIREUSER"; } }
            public static FieldName ContactPersonLink { get { return "CONTACTPERSON_LINK"; } }
        }

        public struct EmailDistributionList
        {
            /// <summary>
            /// Status maps to "DISTRIBUTIONSTATUS", not to the plain "STATUS" used by Receipt and
            /// Lead.
            /// </summary>
            public static FieldName Status { get { return "DISTRIBUTIONSTATUS"; } }
            public static FieldName Type { get { return "DISTRIBUTIONTYPE"; } }
        }

        /// <summary>
        /// Gguid1 and Gguid2 are separate from the top-level Gguid. ObjectType sits next to the
        /// numbered ObjectType1 and ObjectType2, so there are three separate columns.
        /// </summary>
        public struct Dossier
        {
            public static FieldName Gguid1 { get { return "GGUID1"; } }
            public static FieldName Gguid2 { get { return "GGUID2"; } }
            public static FieldName ObjectType { get { return "OBJECTTYPE"; } }
            public static FieldName ObjectType1 { get { return "OBJECTTYPE1"; } }
            public static FieldName ObjectType2 { get { return "OBJECTTYPE2"; } }
            /// <summary>
            /// This repeats the top-level Keyword text as its own literal.
            /// </summary>
            public static FieldName Keyword { get { return "KEYWORD"; } }
            public static FieldName PlusInfo { get { return "PLUSINFO"; } }
            public static FieldName SortDate { get { return "SORTDATE"; } }
            public static FieldName DocType { get { return "DOCTYPE"; } }
            public static FieldName DocExt { get { return "DOCEXT"; } }
            public static FieldName Category { get { return "CATEGORY"; } }
        }

        /// <summary>
        /// Link uses auto-property initialisers instead of getter bodies. Each string is converted
        /// to FieldName once, when Link's static fields are initialised, and every later read
        /// returns that stored value.
        /// </summary>
        public struct Link
        {
            public static FieldName RelationName { get; } = "RELATIONNAME";
            public static FieldName Role1 { get; } = "ROLE1";
            public static FieldName Role2 { get; } = "ROLE2";
        }

        /// <summary>
        /// Type maps to "OBJECTTYPE", the same text as Dossier.ObjectType. SubType maps to
        /// "OBJECTSUBTYPE", while MyDay.SubType uses plain "SUBTYPE".
        /// </summary>
        public struct SmartSearch
        {
            public static FieldName Caption { get { return "CAPTION"; } }
            public static FieldName DetailInfo { get { return "DETAILINFO"; } }
            public static FieldName Type { get { return "OBJECTTYPE"; } }
            public static FieldName SubType { get { return "OBJECTSUBTYPE"; } }
        }

        public struct MyDay
        {
            /// <summary>
            /// Caption and Description repeat the texts of the top-level DefaultCaption and
            /// DefaultDescription as their own literals.
            /// </summary>
            public static FieldName Caption { get { return "CAPTION"; } }
            public static FieldName Description { get { return "DESCRIPTION"; } }
            public static FieldName Type { get { return "TYPE"; } }
            public static FieldName SubType { get { return "SUBTYPE"; } }
            public static FieldName Reason { get { return "REASON"; } }
        }

        /// <summary>
        /// ViewObject's members are typed string, not FieldName, so no conversion happens when they
        /// are read. Each value is stored once at initialisation. They can still be passed where a
        /// FieldName is expected, through the same implicit string conversion the other groups use.
        /// </summary>
        public struct ViewObject
        {
            public static string Viewtype { get; } = "VIEWTYPE";

            public static string Viewid { get; } = "VIEWID";

            public static string Viewkind { get; } = "VIEWKIND";

            public static string ViewData { get; } = "VIEWDATA";

            public static string ViewName { get; } = "VIEWNAME";

            public static string UserDefault { get; } = "USERDEFAULT";

            public static string TeamFilter { get; } = "TEAMFILTER";

            public static string TypesToShow { get; } = "TYPESTOSHOW";

            public static string ViewMode { get; } = "VIEWMODE";
        }

        /// <summary>
        /// PeriodSchema and PeriodSchemaDistinct map to texts spelled "SCHEME", not "SCHEMA". The
        /// weekday flags end in two-letter day codes, from "PERWEEKMO" to "PERWEEKSU".
        /// </summary>
        public struct Recurrence
        {
            public static FieldName PeriodGuid { get { return "PERIODGUID"; } }
            public static FieldName PeriodSchema { get { return "PERIODSCHEME"; } }
            public static FieldName PeriodSchemaDistinct { get { return "PERIODSCHEMEDISTINCT"; } }
            public static FieldName PerWeekMonday { get { return "PERWEEKMO"; } }
            public static FieldName PerWeekTuesday { get { return "PERWEEKTU"; } }
            public static FieldName PerWeekWednesday { get { return "PERWEEKWE"; } }
            public static FieldName PerWeekThursday { get { return "PERWEEKTH"; } }
            public static FieldName PerWeekFriday { get { return "PERWEEKFR"; } }
            public static FieldName PerWeekSaturday { get { return "PERWEEKSA"; } }
            public static FieldName PerWeekSunday { get { return "PERWEEKSU"; } }
            /// <summary>
            /// Workday, AnyDay and WeekendDay are separate flag columns from the seven single-day
            /// flags above.
            /// </summary>
            public static FieldName PerWeekWorkday { get { return "PERWEEKWORKDAY"; } }
            public static FieldName PerWeekAnyDay { get { return "PERWEEKANYDAY"; } }
            public static FieldName PerWeekWeekendDay { get { return "PERWEEKWEEKENDDAY"; } }
            /// <summary>
            /// The PerMonth members run First through Fourth and then Last, giving five separate
            /// columns.
            /// </summary>
            public static FieldName PerMonthFirst { get { return "PERMONTHFIRST"; } }
            public static FieldName PerMonthSecond { get { return "PERMONTHSECOND"; } }
            public static FieldName PerMonthThird { get { return "PERMONTHTHIRD"; } }
            public static FieldName PerMonthFourth { get { return "PERMONTHFOURTH"; } }
            public static FieldName PerMonthLast { get { return "PERMONTHLAST"; } }
            public static FieldName PeriodStart { get { return "PERIODSTART"; } }
            public static FieldName PeriodEnd { get { return "PERIODEND"; } }
            /// <summary>
            /// PeriodN maps to "PERIOD_N", the only Recurrence text that contains an underscore.
            /// </summary>
            public static FieldName PeriodN { get { return "PERIOD_N"; } }
            public static FieldName PeriodAlarmDays { get { return "PERIODALARMDAYS"; } }
            public static FieldName DayOfMonth { get { return "DAYOFMONTH"; } }
            public static FieldName MonthOfYear { get { return "MONTHOFYEAR"; } }
        }
    }
}
