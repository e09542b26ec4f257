/*
 * Checks the domain entity layer through its JSON converters, query filters, file parser, team
 * filter, link ordering and name types. Most tests read a fixed JSON sample, write it back, and
 * check that the second read agrees with the first. The shared AddressJson sample feeds several
 * tests. Some of them derive variants by replacing the name, the id or the count in its text,
 * which gives a second record that differs in exactly those values. Each test builds its own
 * objects. One test swaps the current culture and restores it in a finally block so later tests
 * see the original culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.EntityParser;
using LorleRix.DomainEntity.Journal;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Synchronization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DorvaLin.Tests
{
    public class DomainEntityTests
    {
        /// <summary>
        /// Two distinct 32-digit hex ids without separators. AddressGuid is the record id in the
        /// sample and OwnerGuid the permission and external owner. Swapping one for the other turns
        /// the sample into a second record.
        /// </summary>
        private const string AddressGuid = "0123456789ABCDEF0123456789ABCDEF";
        private const string OwnerGuid = "FEDCBA9876543210FEDCBA9876543210";

        /// <summary>
        /// The sample mixes value kinds so one read covers the reader branches checked below. It
        /// has a table-qualified name field, an integer that fits an int (3), one beyond
        /// Int32.MaxValue (3000000000 &gt; 2147483647), a fraction, an array and a UTC timestamp
        /// with milliseconds. It also has permission and sync-permission blocks.
        /// </summary>
        private const string AddressJson = @"{
            ""objectType"": ""ADDRESS"",
            ""fields"": {
                ""GGUID"": """ + AddressGuid + @""",
                ""MS_ADDRESS.NAME"": ""Meyer"",
                ""COUNT"": 3,
                ""BIG"": 3000000000,
                ""PRICE"": 1.5,
                ""TAGS"": [""a"", ""b""],
                ""CREATED"": ""2020-03-01T08:05:09.120Z""
            },
            ""permissions"": [ { ""RIGHTOWNERGGUID"": """ + OwnerGuid + @""", ""ACCESSRIGHT"": 2048, ""ROLE"": ""PARTICIPANT"" } ],
            ""ETAG"": ""e1"",
            ""writable"": true,
            ""maxJournalId"": 17,
            ""foreignEditPermission"": 64,
            ""syncRecordPermissions"": {
                ""isOrganizer"": true, ""isParticipantEditingAllowed"": false, ""accessRight"": 64, ""ICalUid"": ""uid-1"",
                ""externalOwners"": [ { ""guid"": """ + OwnerGuid + @""", ""type"": ""USER"", ""displayName"": ""Anna"",
                                        ""emailAddress"": ""anna@example.org"", ""invitationStatus"": ""ACCEPT"", ""isRequired"": true } ]
            }
        }";

        [Fact]
        public void DataObjectJsonRoundTripsFieldsPermissionsAndSyncPermission()
        {
            // Deserializing to an interface works only through a converter the library registers
            // for IDataObject, since Json.NET cannot create an interface on its own.
            var dataObject = JsonConvert.DeserializeObject<IDataObject>(AddressJson);

            // The sample says "ADDRESS" and the test expects "address", so ObjectTypeName equality
            // ignores case.
            Assert.Equal((ObjectTypeName)"address", dataObject.ObjectTypeName);
            Assert.Equal(AddressGuid, dataObject.GGUID);
            // The table prefix of a field name is stripped.
            Assert.Equal("Meyer", dataObject.GetField<string>("NAME"));
            // These three checks pin the numeric mapping: 3 stays an int, while 3000000000, too
            // large for an int, and the fraction 1.5 both come back as decimal.
            Assert.IsType<int>(dataObject.GetField("COUNT"));
            Assert.Equal(3000000000m, dataObject.GetField("BIG"));
            Assert.Equal(1.5m, dataObject.GetField("PRICE"));
            Assert.Equal(new object[] { "a", "b" }, ((IEnumerable<object>)dataObject.GetField("TAGS")).ToArray());
            // The UTC timestamp is read as a local-kind value; after the round trip it is compared
            // via ToUniversalTime, so the instant is checked rather than the kind.
            Assert.Equal(DateTimeKind.Local, dataObject.GetField<DateTime>("CREATED").Kind);
            Assert.Equal("e1", dataObject.ETag);
            Assert.True(dataObject.Writable);
            Assert.Equal(17, dataObject.MaxJournalId);
            Assert.Equal(64, dataObject.ForeignEditPermission);
            var permission = Assert.Single(dataObject.Permissions);
            Assert.Equal((GUID)OwnerGuid, permission.RightOwnerGguid);
            // The number in ACCESSRIGHT maps to the Edit right, and the upper-case role in the
            // JSON matches a lower-case HasRole query, so role matching ignores case.
            Assert.Equal(Permission.Right.Edit, permission.AccessRight);
            Assert.True(permission.HasRole("participant"));
            var owner = Assert.Single(dataObject.SyncPermission.ExternalOwners);
            Assert.Equal(InvitationStatus.Accept, owner.InvitationStatus);
            Assert.Equal(SyncPermissionOwnerType.User, owner.Type);

            // Write then read again; the checks below compare the second read with the first.
            var written = JsonConvert.SerializeObject(dataObject);
            var readAgain = JsonConvert.DeserializeObject<IDataObject>(written);

            // The plain converter writes no ETag; storage subclasses add it.
            Assert.Equal(dataObject.GGUID, readAgain.GGUID);
            // Keys are compared as sorted plain strings, so the order in which the writer emits
            // fields does not matter, only the set of names.
            Assert.Equal(dataObject.Fields.Keys.Select(key => (string)key).OrderBy(key => key), readAgain.Fields.Keys.Select(key => (string)key).OrderBy(key => key));
            // The 120 milliseconds must survive the writer, so the timestamp format keeps
            // sub-second precision.
            Assert.Equal(new DateTime(2020, 3, 1, 8, 5, 9, 120, DateTimeKind.Utc), readAgain.GetField<DateTime>("CREATED").ToUniversalTime());
            Assert.Equal(3000000000m, readAgain.GetField("BIG"));
            // The two permissions come from separate reads, so this passes only through value
            // equality on Permission, not reference identity.
            Assert.Equal(dataObject.Permissions.Single(), readAgain.Permissions.Single());
            Assert.Equal(64, readAgain.ForeignEditPermission);
            Assert.Equal("uid-1", readAgain.SyncPermission.ICalUid);
            Assert.True(readAgain.SyncPermission.IsOrganizer);
            Assert.Equal("anna@example.org", readAgain.SyncPermission.ExternalOwners.Single().EmailAddress);
        }

        [Fact]
        public void DataObjectListReadsEveryRecordAndRaisesFieldChanges()
        {
            // Both records carry the same GGUID and differ only in the name, yet the list keeps
            // both, so the list reader does not merge records by id.
            var list = JsonConvert.DeserializeObject<IDataObjectList>("[" + AddressJson + "," + AddressJson.Replace("Meyer", "Schulz") + "]");

            Assert.Equal(new[] { "Meyer", "Schulz" }, list.Objects.Select(item => item.GetField<string>("NAME")));

            var changes = new List<DataObjectFieldChange>();
            var dataObject = list.Objects[0];
            // Collects the changes of every FieldsChanged event; the two calls below together must
            // yield exactly two changes.
            dataObject.FieldsChanged += (sender, args) => changes.AddRange(args.Changes);
            dataObject.SetField("NAME", "Meier");
            dataObject.RemoveField("COUNT");

            Assert.Equal(2, changes.Count);
            // The field was set as "NAME" and is read as "name", so field lookup ignores case.
            Assert.Equal("Meier", dataObject.GetField<string>("name"));
            Assert.False(dataObject.ContainsField("COUNT"));
        }

        [Fact]
        public void ViewObjectsAreIdentifiedByTheirViewIdAndKeepRecordIdsAndFavoriteFlag()
        {
            // The first view has a view type and record ids. The second is a map view with neither
            // a VIEWTYPE nor recordGuids, which exercises the fallbacks.
            const string json = @"[
                { ""objectType"": ""VIEW"", ""fields"": { ""VIEWID"": """ + AddressGuid + @""", ""VIEWTYPE"": ""APPOINTMENT"", ""VIEWKIND"": ""List"" },
                  ""isFavorite"": true, ""recordGuids"": [ """ + OwnerGuid + @""" ] },
                { ""objectType"": ""VIEW"", ""fields"": { ""VIEWID"": """ + OwnerGuid + @""", ""VIEWKIND"": ""MapView"" }, ""isFavorite"": false }
            ]";

            var views = JsonConvert.DeserializeObject<IViewObjectList>(json);
            // The loop below runs identical checks on the freshly read list and on the list after
            // a write and read, so both reader and writer must keep these properties.
            var readAgain = JsonConvert.DeserializeObject<IViewObjectList>(JsonConvert.SerializeObject(views));

            foreach (var list in new[] { views, readAgain })
            {
                Assert.Equal(2, list.Objects.Count);
                // No GGUID field is given, so the view's id comes from VIEWID. Its type name comes
                // from VIEWTYPE rather than the JSON objectType.
                Assert.Equal(AddressGuid, list.Objects[0].GGUID);
                Assert.Equal((ObjectTypeName)"APPOINTMENT", list.Objects[0].ObjectTypeName);
                Assert.True(list.Objects[0].IsFavorite);
                Assert.Equal(new GUID[] { OwnerGuid }, list.Objects[0].RecordGuids);
                // A map view carries no view type and is shown as an address view.
                Assert.Equal((ObjectTypeName)"ADDRESS", list.Objects[1].ObjectTypeName);
                Assert.Equal(ViewKinds.Map, list.Objects[1].ViewKind);
                // An absent recordGuids property reads as null, not as an empty list.
                Assert.Null(list.Objects[1].RecordGuids);
            }
        }

        [Fact]
        public void DataObjectDescriptionRoundTripsLinksHierarchiesAndColumns()
        {
            const string json = @"{
                ""displayNamePlural"": ""Projects"", ""displayNameSingular"": ""Project"",
                ""dataObjectTypePermission"": 2048, ""isUserSensitive"": true, ""isLinkable"": true,
                ""links"": { ""ADDRESS"": [ { ""linkAttribute"": ""ITDPRJADR"", ""linkAttributeDisplayName"": ""Customer"",
                                               ""linkDirection"": ""BIDIRECTIONAL"", ""cardinalitySourceUnbounded"": true,
                                               ""rolePairs"": [ { ""role1"": ""PROJECT"", ""role2"": ""CUSTOMER"" } ] } ] },
                ""primaryLinkParents"": { ""parentObjectTypes"": [ ""ADDRESS"", ""PROJECT"" ], ""mandatoryParentObjectTypes"": [ ""ADDRESS"" ] },
                ""linkHierarchies"": { ""PRIMARY"": { ""hierarchyObjectTypes"": [ ""ADDRESS"" ], ""requiredParents"": [ ""ADDRESS"" ], ""transitiveLinkAttribute"": ""PRIMARYLINKPLUS"" } },
                ""defaultViewColumns"": [ { ""name"": ""NAME"", ""width"": 120 } ],
                ""searchColumnNames"": [ ""NAME"", 5 ],
                ""readonlyColumnRules"": [ { ""name"": ""closed"", ""columns"": [ ""NAME"" ], ""isReadonlyColumnName"": ""CLOSED"" } ]
            }";

            // Read, then write and read again, so that each assertion in the loop holds for both
            // the reader and the writer.
            var description = JsonConvert.DeserializeObject<DataObjectDescription>(json);
            var readAgain = JsonConvert.DeserializeObject<DataObjectDescription>(JsonConvert.SerializeObject(description));

            foreach (var item in new[] { description, readAgain })
            {
                Assert.Equal("Projects", item.DisplayNamePlural);
                Assert.Equal(DataObjectTypePermission.EDIT, item.DataObjectTypePermission);
                Assert.True(item.IsUserSensitive);
                // The links dictionary is keyed "ADDRESS" in the JSON and queried with "address",
                // so its keys compare without regard to case.
                var link = Assert.Single(item.LinkDescriptions[(ObjectTypeName)"address"]);
                Assert.Equal("ITDPRJADR", link.LinkAttribute);
                // cardinalitySourceUnbounded maps to the left side; the absent target flag reads
                // as false. Likewise role1/role2 become left/right roles, so "CUSTOMER" is the
                // right role.
                Assert.True(link.CardinalityLeftUnbounded);
                Assert.False(link.CardinalityRightUnbounded);
                var roles = Assert.Single(link.Roles);
                Assert.Equal("CUSTOMER", roles.RightRole);
                // An object type with no links gives an empty collection instead of a missing-key
                // exception.
                Assert.Empty(item.LinkDescriptions[(ObjectTypeName)"TASK"]);
                Assert.Equal(new ObjectTypeName[] { "ADDRESS", "PROJECT" }, item.PrimaryLinkParenTypeNames);
                Assert.Equal(new ObjectTypeName[] { "ADDRESS" }, item.MandatoryPrimaryLinkParenTypeNames);
                var hierarchy = Assert.Single(item.LinkHierarchyDescriptions);
                // The hierarchy's Id is taken from its dictionary key, not from a property inside
                // the entry.
                Assert.Equal("PRIMARY", hierarchy.Id);
                Assert.Equal("PRIMARYLINKPLUS", hierarchy.TransitiveParentLinkAttribute);
                Assert.Equal(120, Assert.Single(item.DefaultViewDisplayColumns).Width);
                // Entries that are no text are skipped.
                Assert.Equal(new FieldName[] { "NAME" }, item.SearchColumnNames);
                Assert.Equal((FieldName)"CLOSED", Assert.Single(item.ReadonlyColumnRules).IsReadonlyColumnName);
            }
        }

        [Fact]
        public void GbtFileParserReadsTypeAndIdsAndRejectsMalformedContent()
        {
            var parser = new GbtFileParser();

            // The input has leading spaces and a lower-case type, a blank line, mixed CRLF and LF
            // line ends, a 0x prefix on a lower-case id, and trailing spaces. The parser must
            // still yield the type and both ids.
            var content = parser.Parse("  address\r\n\r\n0x" + AddressGuid.ToLowerInvariant() + "\n" + OwnerGuid + "  \n");

            Assert.Equal((ObjectTypeName)"ADDRESS", content.ObjectTypeName);
            Assert.Equal(new GUID[] { AddressGuid, OwnerGuid }, content.Guids);
            // Rejected cases are: empty content, a type line with no ids, an id that is too short,
            // and two ids with no type line before them. Each throws ArgumentException.
            Assert.Throws<ArgumentException>(() => parser.Parse(""));
            Assert.Throws<ArgumentException>(() => parser.Parse("ADDRESS\n"));
            Assert.Throws<ArgumentException>(() => parser.Parse("ADDRESS\n1234"));
            Assert.Throws<ArgumentException>(() => parser.Parse(AddressGuid + "\n" + OwnerGuid));
        }

        [Fact]
        public void QueryFiltersSelectTheRecordsTheyDescribe()
        {
            var meyer = JsonConvert.DeserializeObject<IDataObject>(AddressJson);
            // A second record that differs in name, id (now OwnerGuid) and COUNT (7 instead of 3),
            // so each filter below separates the two.
            var schulz = JsonConvert.DeserializeObject<IDataObject>(AddressJson.Replace("Meyer", "Schulz").Replace(AddressGuid, OwnerGuid).Replace("\"COUNT\": 3", "\"COUNT\": 7"));

            // The filter a .gbt import builds: one id comparison per record, combined with OR.
            var byIds = new LogicFilter(LogicFilterType.Or, new GUID[] { OwnerGuid }.Select(guid => new GuidAsStringComparisonFilter("GGUID", ComparisonOperator.Equal, guid)));
            // Only the second record's id is in the OR list, so the first record fails and the
            // second passes.
            Assert.False(byIds.IsSatisfiedBy(meyer));
            Assert.True(byIds.IsSatisfiedBy(schulz));

            // A qualified field name is looked up without its table prefix as well.
            var query = new Query
            {
                Filter = new LogicFilter(LogicFilterType.And,
                    new LongComparisonFilter("MS_ADDRESS.COUNT", ComparisonOperator.GreaterThan, 5),
                    new LogicFilter(LogicFilterType.Or, new NullComparisonFilter("MISSING", ComparisonOperator.IsNull), byIds)),
                TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.Address)
            };
            // Clone copies the query but shares the filter instance, so changing that filter after
            // cloning affects both queries.
            var clone = query.Clone();
            Assert.Same(query.Filter, clone.Filter);
            // COUNT is 3 here, which fails GreaterThan 5, so the AND is false whatever its second
            // branch gives. For the second record, 7 > 5 and the id matches.
            Assert.False(query.Filter.IsSatisfiedBy(meyer));
            Assert.True(query.Filter.Clone().IsSatisfiedBy(schulz));

            // Like makes no sense for an id comparison, so the constructor refuses it at once
            // rather than at evaluation time.
            Assert.Throws<InvalidFilterException>(() => new GuidAsStringComparisonFilter("GGUID", ComparisonOperator.Like, (GUID)AddressGuid));
            // Like ignores case and treats % as any run of characters: "consult" matches inside
            // "Consulting".
            Assert.True(FilterValueComparer.Compare("Meyer Consulting", ComparisonOperator.Like, "%consult%"));
            // The pattern requires an "x" after "yer", and the text ends right after "yer", so it
            // does not match.
            Assert.False(FilterValueComparer.Compare("Meyer", ComparisonOperator.Like, "%yer%x"));
            // NotLikeOrNull accepts a null value regardless of the pattern.
            Assert.True(FilterValueComparer.Compare(null, ComparisonOperator.NotLikeOrNull, "M%"));

            // An undefined wrapping filter restricts nothing until its comparison is set.
            var wrapping = new WrappingComparisonFilter();
            Assert.True(wrapping.IsSatisfiedBy(meyer));
            // Once the comparison is set, it decides: COUNT 3 is not equal to 7. The FieldName is
            // then the wrapped filter's.
            wrapping.WrappedComparisonFilter = new LongComparisonFilter("COUNT", ComparisonOperator.Equal, 7);
            Assert.False(wrapping.IsSatisfiedBy(meyer));
            Assert.Equal((FieldName)"COUNT", wrapping.FieldName);
        }

        [Fact]
        public void LikePatternOfASinglePercentSignMatchesAnyText()
        {
            // A lone % matches any text, including text with no characters around the wildcard.
            Assert.True(FilterValueComparer.Compare("Meyer", ComparisonOperator.Like, "%"));
        }

        [Fact]
        public void SelectionValueSearchFindsTheValueUnderTheQualifiedOrTheBareFieldName()
        {
            // The search names a qualified field; the two records below store the value once under
            // that qualified name and once under the bare name.
            var search = new LorleRix.DomainEntity.Query.OpenSqlFilter.OpenSqlSelectionValueSearchNode((FieldName)"TARGET.STATUS", false, (GUID)AddressGuid);
            var qualified = new DataObject("ADDRESS");
            qualified.SetField("TARGET.STATUS", AddressGuid);
            var bare = new DataObject("ADDRESS");
            bare.SetField("STATUS", AddressGuid);

            // Evaluate returns an object, hence Assert.Equal(true, ...) rather than Assert.True.
            Assert.Equal(true, search.Evaluate(qualified));
            Assert.Equal(true, search.Evaluate(bare));
        }

        [Fact]
        public void TeamFilterResolvesUserNamesToOidsAndKeepsSystemEntries()
        {
            var users = new[]
            {
                new UserObject { DisplayName = "Anna", Oid = 11 },
                new UserObject { DisplayName = "Ben", Oid = 12 }
            };
            // "anna" matches the user "Anna" only if name lookup ignores case. "Nobody" matches no
            // user. The oid entry and the system entry need no lookup.
            var teamFilter = TeamFilter.CreateWithEntries(ObjectTypeNames.Address,
                TeamFilterEntry.CreateByUsername("anna"),
                TeamFilterEntry.CreateByUsername("Nobody"),
                TeamFilterEntry.CreateByOid(12),
                TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.LoggedInUser));

            Assert.True(teamFilter.ContainsNamedPermissionOwners());
            // Before conversion only the oid entry yields an oid; the entries given by name
            // contribute nothing.
            Assert.Equal(new[] { 12 }, teamFilter.GetPermissionOwnerOids());

            // Conversion resolves "anna" to oid 11. The unresolved name is not kept as a named
            // entry either, since no named owners remain.
            var converted = teamFilter.CloneAndConvertUsernameEntries(users);

            Assert.False(converted.ContainsNamedPermissionOwners());
            // The converted oids are sorted before comparing, so the order conversion produces
            // does not matter.
            Assert.Equal(new[] { 11, 12 }, converted.GetPermissionOwnerOids().OrderBy(oid => oid));
            Assert.True(converted.ContainsSystemEntry(TeamFilterSystemEntry.LoggedInUser));
            Assert.False(converted.ContainsSystemEntry(TeamFilterSystemEntry.PublicRecords));
            Assert.True(TeamFilter.CreateAllAccessible(ObjectTypeNames.Address).ContainsSystemEntry(TeamFilterSystemEntry.PublicRecords));
            // A filter created with no entries reports itself as empty.
            Assert.True(TeamFilter.CreateWithEntries(ObjectTypeNames.Address).IsEmpty);
        }

        [Fact]
        public void CurrentUserReadsPrivilegesAndWithoutMobileAppsPrivilegeIsRefused()
        {
            // OID is given as the string "42". Only the offline privilege is listed, not the
            // general mobile-apps one.
            const string json = @"{
                ""fields"": { ""GGUID"": """ + OwnerGuid + @""", ""OID"": ""42"", ""DISPLAYNAME"": ""Anna"", ""EMAILADDRESS"": ""anna@example.org"",
                              ""GGUIDOFADDRESSRECORD"": """ + AddressGuid + @""", ""IsNull"": false, ""ADMINISTRATOR"": true },
                ""PrivilegedOperations"": [ ""ALLOWMOBILEAPPSOFFLINE"" ],
                ""LicensedModules"": [ ""zaldetor_gw_premium"" ],
                ""directSuperGroups"": [ """ + AddressGuid + @""" ]
            }";

            var user = JsonConvert.DeserializeObject<CurrentUserObject>(json);

            // The string "42" is read into the numeric Oid.
            Assert.Equal(42, user.Oid);
            Assert.True(user.Enabled);
            Assert.True(user.Administrator);
            Assert.True(user.HasAddress);
            // The address data object is built from GGUIDOFADDRESSRECORD, so its id equals that
            // field.
            Assert.Equal(AddressGuid, user.GetAddressDataObject().GGUID);
            Assert.True(user.AllowMobileAppsOffline);
            // The offline privilege alone does not grant the general mobile-apps privilege, and
            // the round trip must not grant it either.
            Assert.False(user.AllowMobileApps);
            Assert.True(user.LicensedModules.Contains(LicenseNames.GwPremium));
            Assert.Equal((GUID)AddressGuid, Assert.Single(user.DirectSuperGroups));

            var readAgain = JsonConvert.DeserializeObject<CurrentUserObject>(JsonConvert.SerializeObject(user));
            Assert.Equal(user.PrivilegedOperations, readAgain.PrivilegedOperations);
            Assert.Equal(user.GGUIDOfAddressRecord, readAgain.GGUIDOfAddressRecord);
            Assert.False(readAgain.AllowMobileApps);
        }

        [Fact]
        public void CurrentUserKeepsPreferredCountryAndTimeZoneThroughItsOwnJson()
        {
            // Only id, oid, preferred country and time zone are given; the test checks that the
            // last two survive the class's own writer.
            var user = JsonConvert.DeserializeObject<CurrentUserObject>(@"{ ""fields"": { ""GGUID"": """ + OwnerGuid + @""", ""OID"": ""42"",
                ""PREFERREDCOUNTRY"": ""AT"", ""TIMEZONE"": ""Europe/Vienna"" } }");

            var readAgain = JsonConvert.DeserializeObject<CurrentUserObject>(JsonConvert.SerializeObject(user));

            Assert.Equal("AT", readAgain.PreferredCountry);
            Assert.Equal("Europe/Vienna", readAgain.TimeZone);
        }

        [Fact]
        public void CurrencySettingsInsideALargerObjectLeaveTheWriterOpenForWhatFollows()
        {
            var currency = JsonConvert.DeserializeObject<CurrencySettingsObject>(@"[ { ""CurrencyCode"": ""EUR"" } ]");

            // Nests the settings object inside an anonymous object so that a property follows it
            // in the same writer.
            var json = JsonConvert.SerializeObject(new { Currency = currency, After = 1 });

            // The exact string shows the converter writes only its array and leaves the writer in
            // a state where "After" is still written as the next property.
            Assert.Equal(@"{""Currency"":[{""CurrencyCode"":""EUR""}],""After"":1}", json);
        }

        [Fact]
        public void JournalEntriesReadTypedDetailsAndSkipBrokenOnes()
        {
            // There are four entries: a complete field change with typed old and new values, a
            // summary, an unknown type with an id that is not a GUID, and a field change without a
            // name.
            const string json = @"{ ""entries"": [
                { ""type"": ""FIELD_CHANGE"", ""id"": 5, ""updateUser"": ""Anna"", ""updateUserGuid"": """ + OwnerGuid + @""",
                  ""updateTimestamp"": ""2020-03-01T08:00:00Z"",
                  ""details"": { ""name"": ""NAME"", ""displayName"": ""Name"",
                                 ""oldValue"": { ""type"": ""STRING"", ""value"": ""Meyer"" },
                                 ""newValue"": { ""type"": ""INTEGER"", ""value"": 7 } } },
                { ""type"": ""SUMMARY"", ""details"": { ""title"": ""Title"", ""oldValue"": ""a"", ""newValue"": ""b"" } },
                { ""type"": ""SOMETHING_NEW"", ""updateUserGuid"": ""not a guid"" },
                { ""type"": ""FIELD_CHANGE"", ""details"": { ""displayName"": ""without name"" } }
            ] }";

            var entries = JsonConvert.DeserializeObject<JournalEntries>(json);

            // All four entries are kept; a broken entry is read with defaults rather than dropped
            // or thrown.
            Assert.Equal(4, entries.Count);
            var fieldChange = Assert.IsType<JournalFieldChangeEntryDetails>(entries[0].Details);
            Assert.Equal((FieldName)"NAME", fieldChange.Name);
            Assert.Equal(JournalFieldType.String, fieldChange.OldValue.Type);
            Assert.Equal("Meyer", fieldChange.OldValue.Value);
            // Assert.Equal against a boxed int passes only if the INTEGER value is read as an int,
            // not as a long.
            Assert.Equal(7, fieldChange.NewValue.Value);
            Assert.Equal(new DateTime(2020, 3, 1, 8, 0, 0, DateTimeKind.Utc), entries[0].UpdateTimestamp.Value.ToUniversalTime());
            Assert.Equal("b", Assert.IsType<JournalSummaryEntryDetails>(entries[1].Details).NewValue);
            // The unknown type maps to Unknown, and the unreadable GUID becomes null instead of
            // failing the whole list.
            Assert.Equal(JournalEntryType.Unknown, entries[2].Type);
            Assert.Null(entries[2].UpdateUserGuid);
            // A field change without a name gets no details object.
            Assert.Null(entries[3].Details);
        }

        [Fact]
        public void LinkTableOrderingKeepsTheDirectionOfTheLink()
        {
            // The link runs from PROJECT (role PROJECT) to ADDRESS (role CUSTOMER) via the
            // ITDPRJADR attribute.
            var link = new LinkObject("PROJECT", AddressGuid, "PROJECT", "ADDRESS", OwnerGuid, "CUSTOMER", LinkDirection.SourceToTarget, "ITDPRJADR");

            // With an ordinal comparer "ADDRESS" sorts before "PROJECT", so the target becomes
            // Left and keeps its role CUSTOMER. The link ran from the right side to the left,
            // hence RightToLeft, and Reverse flips it.
            var tableOrdered = LinkTableObject.CreateTableOrdered(link, Comparer<ObjectTypeName>.Create((left, right) => string.CompareOrdinal(left, right)));

            Assert.Equal((ObjectTypeName)"ADDRESS", tableOrdered.Left.ObjectTypeName);
            Assert.Equal("CUSTOMER", tableOrdered.Left.Role);
            Assert.Equal(LinkTableDirection.RightToLeft, tableOrdered.Direction);
            Assert.Equal(LinkTableDirection.LeftToRight, tableOrdered.Reverse().Direction);

            // The link goes from ADDRESS to PROJECT but runs TargetToSource. The ordering puts the
            // side it starts from, PROJECT, on the left, so the direction reads LeftToRight.
            var leftToRight = LinkTableObject.CreateLeftToRightOrdered(new LinkObject("ADDRESS", OwnerGuid, null, "PROJECT", AddressGuid, null, LinkDirection.TargetToSource, "ITDPRJADR"));
            Assert.Equal((ObjectTypeName)"PROJECT", leftToRight.Left.ObjectTypeName);
            Assert.Equal(LinkTableDirection.LeftToRight, leftToRight.Direction);

            var savingDataObject = new SavingDataObject(new DataObject("PROJECT"));
            savingDataObject.AddLink(link);
            // Removing null must neither throw nor disturb the pending addition, which stays the
            // single dirty link.
            savingDataObject.RemoveLink(null);
            Assert.True(savingDataObject.HasDirtyLinks);
            Assert.Equal(link, Assert.Single(savingDataObject.DirtyLinks.LinksToAdd));
            // Reverting drops the pending additions, so nothing is dirty afterwards.
            savingDataObject.RevertDirtyLinks();
            Assert.False(savingDataObject.HasDirtyLinks);
        }

        [Fact]
        public void DatesSentToTheServerAreGregorianWhateverTheCalendarOfTheUsersCulture()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // The Thai culture's default calendar is the Buddhist one, whose years differ from
            // Gregorian ones. A formatter that used the current culture would show it.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("th-TH");
            try
            {
                var start = new DateTime(2024, 3, 5, 16, 30, 0, DateTimeKind.Utc);
                var savingDataObject = new SavingDataObject(new DataObject("APPOINTMENT"));
                savingDataObject.SetField("START_DT", start);

                // The object writer uses milliseconds and a Z suffix, while the backend helper
                // below writes whole seconds; both must stay Gregorian.
                Assert.Contains(@"""START_DT"":""2024-03-05T16:30:00.000Z""", JsonConvert.SerializeObject(savingDataObject));
                Assert.Equal("2024-03-05T16:30:00Z", LorleRix.Backend.Utils.BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(start));
            }
            finally
            {
                // Restores the culture so that later tests on the thread are not run under the
                // Thai calendar.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FieldAndTypeNamesCompareWithoutRegardToCase()
        {
            Assert.Equal((FieldName)"name", (FieldName)"NAME");
            Assert.True((UpperCaseString)"Address" == ObjectTypeNames.Address);
            // Both names end in "SOURCE", yet only the first is a source type, so the check is not
            // a plain suffix test on that text.
            Assert.True(((ObjectTypeName)"MS_CONTACTSOURCE").IsSourceType());
            Assert.False(((ObjectTypeName)"RESOURCE").IsSourceType());
            // Everything up to and including the dot is dropped.
            Assert.Equal("FNAME", (string)((FieldName)"MS_CONTACT.FNAME").GetUnqualifiedFieldName());
            Assert.Equal(new FieldName[] { "MAILFIELDSTR1", "MAILFIELDSTR2", "MAILFIELDSTR3", "MAILFIELDSTR4", "MAILFIELDSTR5" }, FieldNames.Address.Email.AllFieldNames);
            // ToList forces the enumeration, so the exception for a name without an index comes
            // while the indices are enumerated.
            Assert.Throws<InvalidFieldIndexException>(() => new IndexedFieldName("PHONE").FieldIndices.ToList());
        }

        [Fact]
        public void SyncResultsAreAcknowledgedUnderTheServersOperationNamesWhateverLocalNameSetThem()
        {
            // The local stores set Deleted/Updated/CreatedOffline; the server reads Delete/Update/Create.
            var deleted = JObject.Parse(JsonConvert.SerializeObject(new SuccessfulSyncResult { OperationType = SyncOperationType.Deleted }));
            // The local stores use Deleted, ModifiedOffline and CreatedOffline. The writer must
            // map them to the server names checked below, whichever result class carries them.
            var updated = JObject.Parse(JsonConvert.SerializeObject(new FailedSyncResult { OperationType = SyncOperationType.ModifiedOffline }));
            var created = JObject.Parse(JsonConvert.SerializeObject(new SuccessfulSyncResult { OperationType = SyncOperationType.CreatedOffline }));

            Assert.Equal("Delete", (string) deleted["operation"]);
            Assert.Equal("Update", (string) updated["operation"]);
            Assert.Equal("Create", (string) created["operation"]);
            // Reading the server name gives the DELETE value, not the local Deleted one.
            var read = JsonConvert.DeserializeObject<SuccessfulSyncResult>(@"{ ""operation"": ""Delete"" }");
            Assert.Equal(SyncOperationType.DELETE, read.OperationType);
        }
    }
}
