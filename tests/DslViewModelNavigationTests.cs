using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using Xunit;
using Fake = DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// NavigationHelper (021 registers it as INavigationHelper) opens records on the main thread:
    /// one record, or several on a display wide enough for three columns, opens the record beside
    /// its list; several on a narrower display open as a table; an empty set goes nowhere.
    /// </summary>
    public class DslViewModelNavigationTests
    {
        private static (NavigationHelper Helper, List<string> Intents) CreateHelper(DisplayClass displayClass)
        {
            var intents = new List<string>();
            var (dispatcher, dispatcherFake) = Fake.Fake<IMainThreadDispatcher>.Create();
            dispatcherFake.Answers["Invoke"] = args => { ((Action) args[0])(); return null; };
            var (navigation, navigationFake) = Fake.Fake<INavigationService>.Create();
            navigationFake.Answers["Navigate"] = args => { intents.Add(((IntentProperty) args[1]).Id); return null; };
            var (windowManager, windowFake) = Fake.Fake<IWindowManager>.Create();
            windowFake.Answers["get_CurrentDisplayClass"] = args => displayClass;
            return (new NavigationHelper(dispatcher, navigation, windowManager), intents);
        }

        private static ICoreMassData MassData(int count)
        {
            // The helper only counts the records and hands them on to the context item, which
            // skips empty entries (ICoreDataObject has internal members and cannot be faked).
            var records = new ICoreDataObject[count];
            var (massData, massDataFake) = Fake.Fake<ICoreMassData>.Create();
            massDataFake.Answers["get_Objects"] = args => records;
            return massData;
        }

        [Fact]
        public void SeveralRecordsOpenBesideTheListOnlyOnWideDisplaysAndNoRecordsGoNowhere()
        {
            var (wide, wideIntents) = CreateHelper(DisplayClass.Large);
            wide.NavigateToMassData(MassData(2));
            Assert.Equal(new[] { "smartdesign.base.OpenRecordWithList" }, wideIntents);

            var (narrow, narrowIntents) = CreateHelper(DisplayClass.Medium);
            narrow.NavigateToMassData(MassData(2));
            narrow.NavigateToMassData(MassData(1));
            narrow.NavigateToMassData(MassData(0));
            Assert.Equal(new[] { "smartdesign.base.ShowTable", "smartdesign.base.OpenRecordWithList" }, narrowIntents);
        }
    }
}
