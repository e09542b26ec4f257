using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature.DataProvider.BuildTypes;
using DorvaLin.Core.Base.Feature.DataProvider.Platforms;
using DorvaLin.Core.Base.Feature.DataProvider.Products;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.Base.Storage;
using LorleRix.Backend.Server;
using LorleRix.Backend.Server.Feature;
using Xunit;

namespace DorvaLin.Tests
{
    public class CoreBaseTests
    {
        public interface IClock
        {
            int Id { get; }
        }

        public interface IAlarm
        {
        }

        public class CountingClock : IClock, IAlarm
        {
            public static int Created;

            public CountingClock()
            {
                Created++;
                Id = Created;
            }

            public int Id { get; }
        }

        public class Scheduler
        {
            internal Scheduler(IClock clock, string name = "default")
            {
                Clock = clock;
                Name = name;
            }

            public IClock Clock { get; }

            public string Name { get; }
        }

        public class Job
        {
            public Job(IClock clock, Tuple<string> parameter)
            {
                Clock = clock;
                Parameter = parameter.Item1;
            }

            public IClock Clock { get; }

            public string Parameter { get; }
        }

        private class MemoryValueStorage : IValueStorage
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

            public IReadOnlyCollection<string> Keys => Values.Keys.ToList();

            public void StoreString(string key, string value) => Values[key] = value;

            public void StoreInt(string key, int value) => Values[key] = value;

            public void StoreLong(string key, long value) => Values[key] = value;

            public void StoreBool(string key, bool value) => Values[key] = value;

            public bool TryGetString(string key, out string value) => TryGet(key, out value);

            public bool TryGetInt(string key, out int value) => TryGet(key, out value);

            public bool TryGetLong(string key, out long value) => TryGet(key, out value);

            public bool TryGetBool(string key, out bool value) => TryGet(key, out value);

            public void Delete(string key) => Values.Remove(key);

            public void Delete(IEnumerable<string> keys)
            {
                foreach (string key in keys.ToList())
                    Values.Remove(key);
            }

            private bool TryGet<T>(string key, out T value)
            {
                bool found = Values.TryGetValue(key, out object stored) && stored is T;
                value = found ? (T) stored : default(T);
                return found;
            }
        }

        private class RunningProduct : IProductProvider
        {
            public Product Product { get; set; }
        }

        private class RunningPlatform : IPlatformProvider
        {
            public Platform Platform { get; set; }
        }

        private class AvailableServerFeature : IServerFeature
        {
            public bool IsAvailable { get; set; }
        }

        /// <summary>
        /// Answers every IServerFeatureSet property with a server feature that is available when
        /// its name is in <see cref="Available"/>.
        /// </summary>
        public class ServerFeatureSetProxy : DispatchProxy
        {
            public static readonly HashSet<string> Available = new HashSet<string>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                return new AvailableServerFeature { IsAvailable = Available.Contains(targetMethod.Name.Replace("get_", string.Empty)) };
            }
        }

        [Fact]
        public void FeaturesFollowTheRunningProductPlatformBuildAndServer()
        {
            var product = new RunningProduct { Product = new GwProductProvider().Product };
            var platform = new RunningPlatform { Platform = Platform.Android };
            IOC.RegisterSingleton<IProductProvider>(product);
            IOC.RegisterSingleton<IPlatformProvider>(platform);
            IOC.RegisterSingletonLazy<IBuildTypeProvider, BuildTypeProvider>();
            var features = new FeatureSet(DispatchProxy.Create<IServerFeatureSet, ServerFeatureSetProxy>());

            Assert.True(features.Maps.IsAvailable);
            Assert.False(features.RefreshCockpit.IsAvailable);
            Assert.False(features.Expenses.IsAvailable);
            ServerFeatureSetProxy.Available.Add(nameof(IServerFeatureSet.PropertyLoading));
            Assert.True(features.Expenses.IsAvailable);
            Assert.True(features.DesktopShortcuts.IsAvailable);

            platform.Platform = Platform.Windows;
            ServerFeatureSetProxy.Available.Add(nameof(IServerFeatureSet.CraftyEndpointSupportsTargetClientFiltering));
            Assert.False(features.DesktopShortcuts.IsAvailable);
            Assert.False(features.WatchSimulator.IsAvailable);

            product.Product = Product.GW.V(18);
            Assert.False(features.Maps.IsAvailable);

            product.Product = new TortaVelProductProvider().Product;
            ServerFeatureSetProxy.Available.Remove(nameof(IServerFeatureSet.PropertyLoading));
            Assert.True(features.Expenses.IsAvailable);
            Assert.False(features.Maps.IsAvailable);
        }

        [Fact]
        public void IocBuildsALazySingletonOnceOnFirstUseAndInjectsItAndFollowsMappings()
        {
            int createdBefore = CountingClock.Created;
            IOC.RegisterSingletonLazy<IClock, CountingClock>();
            Assert.Equal(createdBefore, CountingClock.Created);

            var scheduler = IOC.Construct<Scheduler>();
            IClock clock = IOC.Resolve<IClock>();

            Assert.Equal(createdBefore + 1, CountingClock.Created);
            Assert.Same(clock, scheduler.Clock);
            Assert.Equal("default", scheduler.Name);
            Assert.NotSame(scheduler, IOC.Construct<Scheduler>());

            IOC.RegisterMapping<IAlarm, IClock>();
            Assert.Same(clock, IOC.Resolve<IAlarm>());

            var job = IOC.ConstructFactory<Job, Tuple<string>>()(Tuple.Create("nightly"));
            Assert.Same(clock, job.Clock);
            Assert.Equal("nightly", job.Parameter);
            Assert.Equal(createdBefore + 1, CountingClock.Created);

            Assert.Null(IOC.Resolve<IComparable<CoreBaseTests>>());
            Assert.Throws<InvalidOperationException>(() => IOC.Construct<IComparable<CoreBaseTests>>());
        }

        [Fact]
        public void SettingsAreStoredPerSectionAndReadBackByType()
        {
            var valueStorage = new MemoryValueStorage();
            var provider = new SettingStorageProvider(valueStorage);
            ISettingStorage section = provider.GetForSection("S1");

            section.Store("Lang", "de");
            Assert.Equal("de", valueStorage.Values["S1_Lang"]);
            Assert.Equal("de", section.Read("Lang", "en"));
            Assert.Equal("en", provider.Global.Read("Lang", "en"));
            Assert.Throws<ArgumentException>(() => section.Store("Ratio", 1.5));

            var quality = Setting.Create<ImageQualityType>(section, "Quality").WithDefault(ImageQualityType.Original);
            Assert.Equal(ImageQualityType.Original, quality.Value);
            ImageQualityType other = Enum.GetValues(typeof(ImageQualityType)).Cast<ImageQualityType>().First(value => value != ImageQualityType.Original);
            quality.Value = other;
            Assert.Equal(other, quality.Value);

            var list = Setting.Create<List<string>>(section, "Apps");
            list.Value = new List<string> { "a", "b" };
            Assert.Equal(new[] { "a", "b" }, list.Value);
            Assert.IsType<string>(valueStorage.Values["S1_Apps"]);

            section.Delete("Lang");
            Assert.Equal("en", section.Read("Lang", "en"));
        }

        [Fact]
        public void ColorInterpolatorsBlendTruncateAndCheckTheirRanges()
        {
            var black = new Color(0, 0, 0, 255);
            var red = new Color(255, 0, 0, 255);
            var linear = new LinearColorInterpolator(0, black, 10, red);

            Assert.Equal(new Color(127, 0, 0, 255), linear.ColorAt(5));
            Assert.Equal(red, linear.ColorAt(10));
            Assert.Throws<ArgumentException>(() => linear.ColorAt(10.5));

            var multi = new MultiColorInterpolator(linear, new ConstantColorInterpolator(10, 20, red));
            Assert.Equal(red, multi.ColorAt(15));
            Assert.Equal(black, multi.StartColor);
            Assert.Throws<ArgumentException>(() => multi.ColorAt(-1));
            Assert.Throws<ArgumentException>(() => new MultiColorInterpolator(linear, new ConstantColorInterpolator(11, 20, red)));
            Assert.Throws<ArgumentException>(() => new MultiColorInterpolator(linear, new ConstantColorInterpolator(10, 20, black)));
        }

        [Fact]
        public void ResourceStringsReachTheirCallersWithTheirPlaceholders()
        {
            Assert.False(string.IsNullOrEmpty(Strings.Add));
            Assert.Contains("Berlin", string.Format(Strings.ParentsWidgetAddNewParent, "Berlin"));
            Assert.Equal("hours", Strings.DurationUnitHourPlural);
        }

        /// <summary>
        /// A session whose owner holds the privileged operations in <see cref="Privileges"/>.
        /// </summary>
        public class SessionProxy : DispatchProxy
        {
            public static readonly HashSet<string> Privileges = new HashSet<string>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == "get_Owner")
                    return DispatchProxy.Create<ISessionOwner, SessionProxy>();
                if (targetMethod.Name == nameof(ISessionOwner.IsPrivilegedOperationAvailable))
                    return Privileges.Contains((string) args[0]);
                return null;
            }
        }

        /// <summary>
        /// A date kept without its year lands in 1899, which has no 29 February: that day becomes 28 February, the
        /// other days keep their month and day.
        /// </summary>
        [Fact]
        public void DateWithoutYearTruncatesTheLeapDayToTheEndOfFebruary()
        {
            Assert.Equal(new DateTime(1899, 2, 28), DorvaLin.Core.Base.Utils.DateTimeUtils.TruncateToFormat(new DateTime(2024, 2, 29, 10, 30, 0), LorleRix.DomainEntity.DateTimeFormatOption.DateWithoutYear));
            Assert.Equal(new DateTime(1899, 3, 1), DorvaLin.Core.Base.Utils.DateTimeUtils.TruncateToFormat(new DateTime(2024, 3, 1, 8, 0, 0), LorleRix.DomainEntity.DateTimeFormatOption.DateWithoutYear));
        }

        [Fact]
        public void AutoLoginIsOpenOnServersWithoutThePrivilegeAndElseNeedsTheOwnersPrivilege()
        {
            var availability = new AvailabilitySet(null, null, DispatchProxy.Create<IServerFeatureSet, ServerFeatureSetProxy>(), null, null,
                DispatchProxy.Create<ISession, SessionProxy>());
            try
            {
                Assert.True(availability.AutoLogin);
                ServerFeatureSetProxy.Available.Add(nameof(IServerFeatureSet.AutoLoginPrivilegedOperation));
                Assert.False(availability.AutoLogin);
                SessionProxy.Privileges.Add("ALLOWAUTOLOGIN");
                Assert.True(availability.AutoLogin);
            }
            finally
            {
                ServerFeatureSetProxy.Available.Remove(nameof(IServerFeatureSet.AutoLoginPrivilegedOperation));
                SessionProxy.Privileges.Clear();
            }
        }
    }
}
