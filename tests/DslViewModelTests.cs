using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.ViewModel.Features.LinkActivation;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using LorleRix.Backend.Server.Configuration;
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
            public static IReadOnlyCollection<string> LastParts;
            public static IReadOnlyDictionary<string, string> LastParameters;

            public Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters)
            {
                LastParts = parts;
                LastParameters = parameters;
                return Task.CompletedTask;
            }
        }

        private class TestAssemblyRepository : IAssemblyRepository
        {
            public Assembly CrossCoreAssembly => null;
            public Assembly CrossProductAssembly => null;
            public Assembly PlatformCoreAssembly => null;
            public Assembly PlatformProductAssembly => null;
            public Assembly[] AppConstructAssemblies => new[] { typeof(DslViewModelLinkActivationTests).Assembly };
        }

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
            return new LinkActivationService(resolver, new ActivatorAppConstructFactory(), null, new InlineDispatcher(), null);
        }

        [Fact]
        public void GwMobileLinkIsSplitIntoHandlerPartsAndDecodedParameters()
        {
            var service = CreateService();

            service.HandleCall(new Uri("gw-mobile://type/ADDRESS/0x00AB12?subtype=Key%20Account+Person&original-url=https%3A%2F%2Fcrm.example.org%2F"));

            Assert.Equal(new[] { "ADDRESS", "0x00AB12" }, RecordingTypeHandler.LastParts.ToArray());
            Assert.Equal("Key Account Person", RecordingTypeHandler.LastParameters["subtype"]);
            Assert.False(RecordingTypeHandler.LastParameters.ContainsKey("original-url"));
        }

        [Fact]
        public void SessionIsRequiredOnlyForKnownCallTypesAndWebLinksNeedTheirFragment()
        {
            var service = CreateService();

            Assert.True(service.RequiresSession(new Uri("gw-mobile://type/ADDRESS/42")));
            Assert.True(service.RequiresSession(new Uri("https://crm.example.org/#/type/ADDRESS/42")));
            Assert.False(service.RequiresSession(new Uri("https://crm.example.org/type/ADDRESS/42")));
            Assert.False(service.RequiresSession(new Uri("gw-mobile://nosuchcall/1")));
        }
    }

    public class DslViewModelVCardTests
    {
        [Fact]
        public void VCardKeyKeepsTypeParametersAndLinesAreFoundIgnoringCase()
        {
            var key = VCardKey.ValueOf("TEL;TYPE=WORK;PREF");

            Assert.Equal("TEL", key.Key);
            Assert.Equal("WORK", key.Parameters["TYPE"]);
            Assert.Equal(string.Empty, key.Parameters["PREF"]);

            var lines = new VCardLines(new Dictionary<VCardKey, string> { { key, "+49 721 123" } });
            Assert.True(lines.TryGetLine("tel", out var line));
            Assert.Equal("+49 721 123", line.Value);
            Assert.False(lines.TryGetLine("EMAIL", out _));
        }
    }
}
