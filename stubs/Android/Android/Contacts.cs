// Stand-in for the Android host API: android.provider.ContactsContract (the contacts provider's URIs, column names and
// MIME types, the data kinds' type values and their labels) and the URI builders the provider's users call. The host's
// contacts provider answers from the host's address book (AddressBook.cs).
using System;
using Android.Content.Res;

namespace Android.Provider
{
    public enum PhoneDataKind { Custom = 0, Home = 1, Mobile = 2, Work = 3, FaxWork = 4, FaxHome = 5, Pager = 6, Other = 7, Callback = 8, Car = 9, CompanyMain = 10, Isdn = 11, Main = 12, OtherFax = 13, Radio = 14, Telex = 15, TtyTdd = 16, WorkMobile = 17, WorkPager = 18, Assistant = 19, Mms = 20 }

    public enum EmailDataKind { Custom = 0, Home = 1, Work = 2, Other = 3, Mobile = 4 }

    public enum WebsiteDataKind { Custom = 0, Homepage = 1, Blog = 2, Profile = 3, Home = 4, Work = 5, Ftp = 6, Other = 7 }

    public enum AddressDataKind { Custom = 0, Home = 1, Work = 2, Other = 3 }

    public enum IMTypeDataKind { Custom = 0, Home = 1, Work = 2, Other = 3 }

    public enum IMProtocolDataKind { Custom = -1, Aim = 0, Msn = 1, Yahoo = 2, Skype = 3, Qq = 4, GoogleTalk = 5, Icq = 6, Jabber = 7, NetMeeting = 8 }

    public enum EventDataKind { Custom = 0, Anniversary = 1, Other = 2, Birthday = 3 }

    public enum NicknameDataKind { Custom = 0, Default = 1, OtherName = 2, MaidenName = 3, ShortName = 4, Initials = 5 }

    public enum RelationDataKind { Custom = 0, Assistant = 1, Brother = 2, Child = 3, DomesticPartner = 4, Father = 5, Friend = 6, Manager = 7, Mother = 8, Parent = 9, Partner = 10, ReferredBy = 11, Relative = 12, Sister = 13, Spouse = 14 }

    public enum SipAddressDataKind { Custom = 0, Home = 1, Work = 2, Other = 3 }

    public static class ContactsContract
    {
        public const string Authority = "com.android.contacts";

        static readonly Android.Net.Uri AuthorityUri = Android.Net.Uri.Parse("content://" + Authority);

        // A type's label: the custom label for the custom type, else the type's name in words.
        static string Label<T>(T type, string label) where T : struct, Enum
        {
            // For the custom type (0) this stub returns the label exactly as given, even when it
            // is null or empty. Android returns the label only when it is non-empty and otherwise
            // gives its own resource text.
            if (Convert.ToInt32(type) == 0 && typeof(T) != typeof(IMProtocolDataKind))
            {
                return label;
            }
            var name = type.ToString();
            // The Resources argument of each GetTypeLabel is ignored. A defined type is named by
            // splitting its enum name before each capital, in English only, so WorkMobile gives
            // "Work Mobile" and TtyTdd gives "Tty Tdd". An undefined value gives "Other". Android
            // instead reads localized strings from res.
            return Enum.IsDefined(typeof(T), type)
                ? System.Text.RegularExpressions.Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ")
                : "Other";
        }

        public static class RawContactsColumns
        {
            public const string ContactId = "contact_id";
        }

        public static class Contacts
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.WithAppendedPath(AuthorityUri, "contacts");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
            }

            public static class Entity
            {
                public const string ContentDirectory = "entities";
            }
        }

        public static class Groups
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.WithAppendedPath(AuthorityUri, "groups");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string Title = "title";
            }
        }

        public static class Data
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.WithAppendedPath(AuthorityUri, "data");

            public static class InterfaceConsts
            {
                public const string RawContactId = "raw_contact_id";
                public const string Mimetype = "mimetype";
                public const string Data1 = "data1";
                public const string Data2 = "data2";
                public const string Data3 = "data3";
                public const string Data4 = "data4";
                public const string Data5 = "data5";
                public const string Data6 = "data6";
                public const string Data7 = "data7";
                public const string Data8 = "data8";
                public const string Data9 = "data9";
                public const string Data10 = "data10";
                public const string Data11 = "data11";
                public const string Data12 = "data12";
                public const string Data13 = "data13";
                public const string Data14 = "data14";
                public const string Data15 = "data15";
            }
        }

        public static class CommonDataKinds
        {
            public static class StructuredName
            {
                public const string ContentItemType = "vnd.android.cursor.item/name";
                public const string GivenName = "data2";
                public const string FamilyName = "data3";
                public const string Prefix = "data4";
                public const string MiddleName = "data5";
                public const string Suffix = "data6";
                public const string PhoneticGivenName = "data7";
                public const string PhoneticMiddleName = "data8";
                public const string PhoneticFamilyName = "data9";
            }

            public static class Photo
            {
                public const string ContentItemType = "vnd.android.cursor.item/photo";
            }

            public static class Phone
            {
                public const string ContentItemType = "vnd.android.cursor.item/phone_v2";
                public const string Number = "data1";

                public static class InterfaceConsts
                {
                    public const string Type = "data2";
                    public const string Label = "data3";
                }

                public static string GetTypeLabel(Resources res, PhoneDataKind type, string label) => Label(type, label);
            }

            public static class Email
            {
                public const string ContentItemType = "vnd.android.cursor.item/email_v2";
                public const string Address = "data1";

                public static class InterfaceConsts
                {
                    public const string Type = "data2";
                    public const string Label = "data3";
                }

                public static string GetTypeLabel(Resources res, EmailDataKind type, string label) => Label(type, label);
            }

            public static class Website
            {
                public const string ContentItemType = "vnd.android.cursor.item/website";
                public const string Url = "data1";
            }

            public static class StructuredPostal
            {
                public const string ContentItemType = "vnd.android.cursor.item/postal-address_v2";
                public const string Street = "data4";
                public const string Pobox = "data5";
                public const string City = "data7";
                public const string Region = "data8";
                public const string Postcode = "data9";
                public const string Country = "data10";

                public static class InterfaceConsts
                {
                    public const string Type = "data2";
                    public const string Label = "data3";
                }

                public static string GetTypeLabel(Resources res, AddressDataKind type, string label) => Label(type, label);
            }

            public static class Organization
            {
                public const string ContentItemType = "vnd.android.cursor.item/organization";
                public const string Company = "data1";
                public const string Title = "data4";
                public const string Department = "data5";
                public const string JobDescription = "data6";
                public const string Symbol = "data7";
                public const string PhoneticName = "data8";
                public const string OfficeLocation = "data9";
            }

            public static class Im
            {
                public const string ContentItemType = "vnd.android.cursor.item/im";
                public const string Protocol = "data5";
                public const string CustomProtocol = "data6";

                public static class InterfaceConsts
                {
                    public const string Data = "data1";
                    public const string Type = "data2";
                    public const string Label = "data3";
                }
            }

            public static class Event
            {
                public const string ContentItemType = "vnd.android.cursor.item/contact_event";
                public const string StartDate = "data1";

                public static class InterfaceConsts
                {
                    public const string Type = "data2";
                    public const string Label = "data3";
                }

                public static string GetTypeLabel(Resources res, EventDataKind type, string label) => Label(type, label);
            }

            public static class Note
            {
                public const string ContentItemType = "vnd.android.cursor.item/note";
            }

            public static class Nickname
            {
                public const string ContentItemType = "vnd.android.cursor.item/nickname";
                public const string Name = "data1";

                public static class InterfaceConsts
                {
                    public const string Type = "data2";
                    public const string Label = "data3";
                }
            }

            public static class Relation
            {
                public const string ContentItemType = "vnd.android.cursor.item/relation";
                public const string Name = "data1";

                public static class InterfaceConsts
                {
                    public const string Type = "data2";
                    public const string Label = "data3";
                }

                public static string GetTypeLabel(Resources res, RelationDataKind type, string label) => Label(type, label);
            }

            public static class SipAddress
            {
                public const string ContentItemType = "vnd.android.cursor.item/sip_address";

                public static class InterfaceConsts
                {
                    public const string Type = "data2";
                    public const string Label = "data3";
                }

                public static string GetTypeLabel(Resources res, SipAddressDataKind type, string label) => Label(type, label);
            }

            public static class Identity
            {
                public const string ContentItemType = "vnd.android.cursor.item/identity";
            }

            public static class GroupMembership
            {
                public const string ContentItemType = "vnd.android.cursor.item/group_membership";
            }
        }
    }
}

namespace Android.Net
{
    public abstract partial class Uri
    {
        // The URI with the path segment added (encoded) to its path.
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment)
        {
            var text = baseUri.ToString();
            return Parse(text.TrimEnd('/') + "/" + System.Uri.EscapeDataString(pathSegment));
        }
    }
}

namespace Android.Content
{
    public static class ContentUris
    {
        // The URI with the id added to its path.
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id)
        {
            return Android.Net.Uri.WithAppendedPath(contentUri, id.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
