/*
 * Tests several view-model services, each built directly with null for dependencies its tested
 * path does not reach. The link tests build a real LinkActivationService whose handler types are
 * resolved from this test assembly only. That lets RecordingTypeHandler take the "type" calls and
 * keep their parts and parameters in static fields, which each test reads right after its call.
 * InlineDispatcher runs fire-and-forget work to completion, so the handler has already run when
 * HandleCall returns. The remaining classes cover file-opening rules, aggregated field types,
 * vCard keys, business-card vCard writing and reading back, vCard preprocessing, and the image
 * cache when its folder changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Features.FileActivation;
using DorvaLin.Core.DSL.ViewModel.Features.LinkActivation;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using LorleRix.Backend.Server.Configuration;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardCreator;
using BusinessCardVCard = DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser;
using Xunit;

namespace DorvaLin.Tests
{
    public class DslViewModelLinkActivationTests
    {
        /// <summary>
        /// Takes the place of the record handler of the "type" links; it keeps what the service
        /// handed it.
        /// </summary>
        [LinkActivationHandler("type", RequiresSession = true)]
        public class RecordingTypeHandler : ILinkActivationHandler
        {
            /// <summary>
            /// Static and overwritten by every call, so a test may only rely on the values from its
            /// own most recent HandleCall.
            /// </summary>
            public static IReadOnlyCollection<string> LastParts;
            public static IReadOnlyDictionary<string, string> LastParameters;

            public Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters)
            {
                LastParts = parts;
                LastParameters = parameters;
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Offers only this test assembly for app constructs, so the resolver finds
        /// RecordingTypeHandler through its attribute. The other assemblies are null.
        /// </summary>
        private class TestAssemblyRepository : IAssemblyRepository
        {
            public Assembly CrossCoreAssembly => null;
            public Assembly CrossProductAssembly => null;
            public Assembly PlatformCoreAssembly => null;
            public Assembly PlatformProductAssembly => null;
            public Assembly[] AppConstructAssemblies => new[] { typeof(DslViewModelLinkActivationTests).Assembly };
        }

        /// <summary>
        /// Creates handlers with Activator, which needs a public parameterless constructor, or a
        /// constructor taking the single parameter for the third overload.
        /// </summary>
        private class ActivatorAppConstructFactory : IAppConstructFactory
        {
            public TAppConstruct Create<TAppConstruct, TAppConstructImplementation>() where TAppConstruct : class where TAppConstructImplementation : class, TAppConstruct
            {
                return Activator.CreateInstance<TAppConstructImplementation>();
            }

            public TAppConstruct Create<TAppConstruct>(Type appConstructImplementationType) where TAppConstruct : class
            {
                return (TAppConstruct)Activator.CreateInstance(appConstructImplementationType);
            }

            public TAppConstruct Create<TAppConstruct, TAppConstructImplementation, TParam>(TParam parameter) where TAppConstruct : class where TAppConstructImplementation : class, TAppConstruct
            {
                return (TAppConstruct)Activator.CreateInstance(typeof(TAppConstructImplementation), parameter);
            }
        }

        /// <summary>
        /// DelayAsync returns at once and ExecuteIfIntervalPassedAsync never runs its function and
        /// reports false. ExecuteAndForget blocks until the function has finished.
        /// </summary>
        private class InlineDispatcher : ICrossDispatcher
        {
            public Task DelayAsync(TimeSpan delay, CancellationToken cancellationToken = default(CancellationToken)) => Task.CompletedTask;

            public Task<bool> ExecuteIfIntervalPassedAsync(Func<Task> func, DateTime? lastExecuteTime, TimeSpan interval) => Task.FromResult(false);

            public void ExecuteAndForget(Func<Task> func) => func().GetAwaiter().GetResult();

            public Task ExecuteInNewTaskAsync(Func<Task> func) => func();
        }

        private static LinkActivationService CreateService()
        {
            var resolver = new AppConstructTypeResolver(new TestAssemblyRepository(), new GwServerConfiguration());
            // The null slots are dependencies these link tests do not reach.
            return new LinkActivationService(resolver, new ActivatorAppConstructFactory(), null, new InlineDispatcher(), null);
        }

        [Fact]
        public void GwMobileLinkIsSplitIntoHandlerPartsAndDecodedParameters()
        {
            var service = CreateService();

            // The host "type" picks the handler, and the path segments become the parts. In the
            // query, both %20 and a raw + decode to a space, giving "Key Account Person", and the
            // original-url parameter is not passed on.
            service.HandleCall(new Uri("gw-mobile://type/ADDRESS/0x00AB12?subtype=Key%20Account+Person&original-url=https%3A%2F%2Fcrm.example.org%2F"));

            Assert.Equal(new[] { "ADDRESS", "0x00AB12" }, RecordingTypeHandler.LastParts.ToArray());
            Assert.Equal("Key Account Person", RecordingTypeHandler.LastParameters["subtype"]);
            Assert.False(RecordingTypeHandler.LastParameters.ContainsKey("original-url"));
        }

        [Fact]
        public void AnEncodedPlusSignStaysAPlusSign()
        {
            // %2B decodes to a literal '+', while the raw '+' becomes a space: "%2B49%20721+4444"
            // becomes "+49 721 4444".
            CreateService().HandleCall(new Uri("gw-mobile://type/ADDRESS/42?phone=%2B49%20721+4444"));

            Assert.Equal("+49 721 4444", RecordingTypeHandler.LastParameters["phone"]);
        }

        [Fact]
        public void AWebLinksEncodedAmpersandAndEqualsSignStayInTheirParameter()
        {
            // For an https link the call is read from the fragment "#/type/ADDRESS/42?...".
            // Parameters are split on & and = before %26 and %3D are decoded, so "Q&A=notes" stays
            // whole in subject.
            CreateService().HandleCall(new Uri("https://crm.example.org/#/type/ADDRESS/42?subject=Q%26A%3Dnotes&subtype=Person"));

            Assert.Equal("Q&A=notes", RecordingTypeHandler.LastParameters["subject"]);
            Assert.Equal("Person", RecordingTypeHandler.LastParameters["subtype"]);
        }

        [Fact]
        public void SessionIsRequiredOnlyForKnownCallTypesAndWebLinksNeedTheirFragment()
        {
            var service = CreateService();

            Assert.True(service.RequiresSession(new Uri("gw-mobile://type/ADDRESS/42")));
            // A web link needs the "#/" fragment to be a call; the same path without it requires
            // no session.
            Assert.True(service.RequiresSession(new Uri("https://crm.example.org/#/type/ADDRESS/42")));
            Assert.False(service.RequiresSession(new Uri("https://crm.example.org/type/ADDRESS/42")));
            // An unknown call type such as "nosuchcall" requires no session.
            Assert.False(service.RequiresSession(new Uri("gw-mobile://nosuchcall/1")));
        }
    }

    public class DslViewModelFileOpeningTests
    {
        [Fact]
        public void AFileOfAnyTypeCanBeUploadedIntoTheContextWhenDocumentsMayBeCreated()
        {
            var types = new DorvaLin.Core.DSL.Model.ObjectTypeDefinitionRepository();
            // DOCUMENT is described with INSERT permission; the remaining metadata arguments are
            // null or false.
            types.ConfigureMetadata("DOCUMENT", new LorleRix.DomainEntity.Description.DataObjectDescription { DataObjectTypePermission = LorleRix.DomainEntity.DataObjectTypePermission.INSERT },
                null, null, null, false, false);
            var (strategies, strategiesFake) = DslViewModelAddressDuplicateCheckTests.Fake<IFileOpeningStrategyFactory>.Create();
            // No file type has an opening handler.
            strategiesFake.Answers["HasHandlerForFileType"] = _ => false;
            var service = new FileOpeningService(null, strategies, null, types, null);

            // Uploading into the context needs only the permission to create documents, while
            // opening needs a handler, so the same extension gives true and then false.
            Assert.True(service.CanOpenFile(".xyz", FileOpeningIntent.UploadIntoContext));
            Assert.False(service.CanOpenFile(".xyz", FileOpeningIntent.Open));
        }
    }

    public class DslViewModelAggregationUtilsTests
    {
        [Fact]
        public void AnAverageOfWholeNumbersIsShownAsDoubleAndMinimaKeepTheirFieldsType()
        {
            var definitions = new DorvaLin.Core.DSL.Model.ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new LorleRix.DomainEntity.ObjectTypeName[] { "OPPORTUNITY" });
            definitions.TryGetObjectType("OPPORTUNITY", out var opportunity);
            var definition = definitions.ResolveByObjectTypeName("OPPORTUNITY");
            definition.AddField(new FieldDefinition("PROBABILITY", FieldType.Int));
            definition.AddField(new FieldDefinition("CLOSEDATE", FieldType.DateTime));

            // Throws with the field name when no aggregated definition is found, so a missing
            // definition fails with a readable message.
            FieldType TypeOf(string field, AggregationFunction function) =>
                AggregationUtils.TryGetAggregatedFieldDefinition(definitions, opportunity, field, function, out var aggregated)
                    ? aggregated.FieldType : throw new InvalidOperationException(field);

            // The average of an Int field is typed Double, while Max and Min keep the source type,
            // whether Int or DateTime.
            Assert.Equal(FieldType.Double, TypeOf("PROBABILITY", AggregationFunction.Average));
            Assert.Equal(FieldType.Int, TypeOf("PROBABILITY", AggregationFunction.Max));
            Assert.Equal(FieldType.DateTime, TypeOf("CLOSEDATE", AggregationFunction.Min));
        }
    }

    public class DslViewModelVCardTests
    {
        [Fact]
        public void VCardKeyKeepsTypeParametersAndLinesAreFoundIgnoringCase()
        {
            // The part before the first ';' is the key, and each later part is a parameter; PREF
            // has no '=' and so gets an empty value.
            var key = VCardKey.ValueOf("TEL;TYPE=WORK;PREF");

            Assert.Equal("TEL", key.Key);
            Assert.Equal("WORK", key.Parameters["TYPE"]);
            Assert.Equal(string.Empty, key.Parameters["PREF"]);

            var lines = new VCardLines(new Dictionary<VCardKey, string> { { key, "+49 721 123" } });
            // "tel" finds the TEL line, so lookup ignores case.
            Assert.True(lines.TryGetLine("tel", out var line));
            Assert.Equal("+49 721 123", line.Value);
            Assert.False(lines.TryGetLine("EMAIL", out _));
        }
    }

    public class DslViewModelBusinessCardTests
    {
        private static async Task<string[]> CreateVCardLinesAsync(BusinessCard card)
        {
            // The generated text is split on CRLF or LF with empty lines dropped, so line tests do
            // not depend on the line ending.
            var vCard = await new VCardCreator(null).CreateAsync(card);
            return vCard.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public async Task BusinessCardFieldsAreWrittenToTheirVCardProperties()
        {
            // Each builder step takes a label followed by the value or values.
            var card = new BusinessCard.BusinessCardBuilder(BusinessCard.BusinessCardType.Individual)
                .WithHonorificPrefix("Title", "Dr.")
                .WithFirstName("First name", "Erika")
                .WithLastNamePrefix("Prefix", "van")
                .WithLastName("Last name", "Muster")
                .WithCompanyName("Company", "Beispiel GmbH")
                .WithAddress("Business", BusinessCard.BusinessCardAddressType.Work, "Hauptstr. 1", "Karlsruhe", "76131", "Deutschland")
                .WithEmail("E-mail", BusinessCard.BusinessCardEmailType.Default, "erika@example.org")
                .WithPhoneNumber("Phone", BusinessCard.BusinessCardPhoneType.Work, "+49 721 3333")
                .WithPhoneNumber("Mobile", BusinessCard.BusinessCardPhoneType.Mobile, "+49 170 1111")
                .WithFaxNumber("Fax", BusinessCard.BusinessCardPhoneType.Work, "+49 721 4444")
                .Build();

            var lines = await CreateVCardLinesAsync(card);

            Assert.Equal("BEGIN:VCARD", lines.First());
            Assert.Equal("END:VCARD", lines.Last());
            Assert.Contains("KIND:individual", lines);
            // FN joins the title, first name, last-name prefix and last name with spaces. N lists
            // the family name with its prefix, then the given name, an empty additional name and
            // the title.
            Assert.Contains("FN;CHARSET=utf-8:Dr. Erika van Muster", lines);
            Assert.Contains("N;CHARSET=utf-8:van Muster;Erika;;Dr.", lines);
            // Only one part of ORG is known; the line is still written with an empty department.
            Assert.Contains("ORG;CHARSET=utf-8:Beispiel GmbH;", lines);
            // ADR order: empty PO box and extended address, street, town, empty region, zip,
            // country.
            Assert.Contains("ADR;WORK;CHARSET=utf-8:;;Hauptstr. 1;Karlsruhe;;76131;Deutschland", lines);
            // The default e-mail type is written as INTERNET;PREF.
            Assert.Contains("EMAIL;INTERNET;PREF:erika@example.org", lines);
            // Work phone maps to WORK;VOICE, mobile to CELL;VOICE, and a work fax to WORK;FAX.
            Assert.Contains("TEL;WORK;VOICE:+49 721 3333", lines);
            Assert.Contains("TEL;CELL;VOICE:+49 170 1111", lines);
            Assert.Contains("TEL;WORK;FAX:+49 721 4444", lines);
            // Empty fields give no line at all.
            Assert.DoesNotContain(lines, line => line.StartsWith("TITLE") || line.StartsWith("BDAY") || line.StartsWith("ADR;HOME"));
        }

        [Fact]
        public async Task CompanyCardIsNamedAfterTheCompanyAndReadsBackThroughThePreprocessor()
        {
            var card = new BusinessCard.BusinessCardBuilder(BusinessCard.BusinessCardType.Company)
                .WithCompanyName("Company", "Beispiel GmbH")
                .WithDepartment("Department", "Vertrieb")
                .WithPhoneNumber("Phone", BusinessCard.BusinessCardPhoneType.Work, "+49 721 3333")
                .Build();

            var vCard = await new VCardCreator(null).CreateAsync(card);
            // Reads the generated text back with the parser's preprocessor, so this checks writing
            // and reading together.
            var lines = new BusinessCardVCard.VCardPreprocessor().Preprocess(vCard);

            Assert.True(lines.TryGetLine("KIND", out var kind));
            // A company card gets KIND org and uses the company name as FN.
            Assert.Equal("org", kind.Value);
            Assert.True(lines.TryGetLine("FN", out var fullName));
            Assert.Equal("Beispiel GmbH", fullName.Value);
            // The CHARSET parameter written on FN survives reading back as a key parameter.
            Assert.Equal("utf-8", fullName.Key.Parameters["CHARSET"]);
            Assert.True(lines.TryGetLine("ORG", out var org));
            // Company and department are joined with ';' in one ORG value.
            Assert.Equal("Beispiel GmbH;Vertrieb", org.Value);
            Assert.True(lines.TryGetLine("TEL", out var phone));
            Assert.Equal("+49 721 3333", phone.Value);
        }
    }

    public class DslViewModelVCardPreprocessorTests
    {
        [Fact]
        public void FoldedAndSoftBrokenLinesAreJoinedAndColonsStayInTheValue()
        {
            // The NOTE continuation line starts with whitespace and is joined with one space.
            // "=0D=0A=" ends in a soft break, so "third" follows with no space, giving "first part
            // and secondthird". The URL line is split at its first colon only.
            var lines = new BusinessCardVCard.VCardPreprocessor().Preprocess(
                "BEGIN:VCARD\r\nVERSION:3.0\r\nNOTE:first part\r\n  and second=0D=0A=\r\nthird\r\nURL;TYPE=WORK:https://crm.example.org/a:b\r\nEND:VCARD");

            Assert.True(lines.TryGetLine("NOTE", out var note));
            Assert.Equal("first part and secondthird", note.Value);
            Assert.True(lines.TryGetLine("url", out var url));
            Assert.Equal("https://crm.example.org/a:b", url.Value);
            Assert.Equal("WORK", url.Key.Parameters["TYPE"]);
        }

        [Fact]
        public void TextWithoutOutlineOrWithALineWithoutColonIsMalformed()
        {
            var preprocessor = new BusinessCardVCard.VCardPreprocessor();

            // Text without BEGIN and END lines is rejected. Assert.Same shows the exceptions are
            // shared instances, so the tests compare them by reference.
            Assert.Same(BusinessCardVCard.MalformedVCardException.MissingFileOutline,
                Assert.Throws<BusinessCardVCard.MalformedVCardException>(() => preprocessor.Preprocess("N:Muster;Erika")));
            // A line inside the outline without any colon is rejected.
            Assert.Same(BusinessCardVCard.MalformedVCardException.MissingColon,
                Assert.Throws<BusinessCardVCard.MalformedVCardException>(() => preprocessor.Preprocess("BEGIN:VCARD\nVERSION:3.0\nNoColonHere\nEND:VCARD")));
        }
    }

    public class DslViewModelCachedImageProviderTests
    {
        /// <summary>
        /// A load of an image whose cache folder changed (another session) while a load of the same file name in the old
        /// folder still runs writes its own file instead of waiting for the other one and returning a file never written.
        /// </summary>
        [Fact]
        public async Task ALoadIntoAnotherFolderWritesItsOwnFileWhileTheSameNameLoadsElsewhere()
        {
            // A unique temporary root per run keeps runs apart; it is deleted at the end.
            var root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dorvalin-images-" + Guid.NewGuid().ToString("N"));
            var cacheFolder = new TempStorageProvider(System.IO.Path.Combine(root, "first")).CacheFolder;
            // The lambda returns the current value of cacheFolder, so reassigning that variable
            // below changes the folder the provider is given from then on.
            var storage = DslViewModelOldShellTests.Fake.Create<DorvaLin.Core.Storage.Files.IStorageItemRepository>((method, args) => cacheFolder);
            var provider = new PhotoProvider(storage);
            // Keeps the first download pending until the second load has finished.
            var firstDownload = new TaskCompletionSource<System.IO.Stream>();

            var first = provider.LoadAsync(() => firstDownload.Task);
            // Switches the folder after the first load has started and before the second one
            // starts.
            cacheFolder = new TempStorageProvider(System.IO.Path.Combine(root, "second")).CacheFolder;
            var second = provider.LoadAsync(() => Task.FromResult<System.IO.Stream>(new System.IO.MemoryStream(new byte[] { 1 })));
            // Completes the first download with a null stream only after the second load has run.
            firstDownload.SetResult(null);

            // The second load's file must exist in the new folder.
            Assert.True(await (await second).ExistsAsync());
            // The first load is awaited so that it finishes before its folder is deleted.
            await first;
            System.IO.Directory.Delete(root, true);
        }

        private sealed class PhotoProvider : DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items.CachedImageProviderBase
        {
            public PhotoProvider(DorvaLin.Core.Storage.Files.IStorageItemRepository storage) : base(storage)
            {
            }

            protected override string[] StorageFolder { get; } = { "Photos" };

            /// <summary>
            /// Both loads use the same file name, "photo.png", which makes them collide by name
            /// across the two folders.
            /// </summary>
            public Task<VelreRa.Storage.ICrossPlatformFile> LoadAsync(Func<Task<System.IO.Stream>> download) => LoadImageAsync("photo.png", download);
        }
    }
}
