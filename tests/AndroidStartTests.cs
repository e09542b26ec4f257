using System.Collections.Generic;
using Android.App;
using Android.Content;
using DorvaLin.Android.Core.Activities;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.CrossApp.Core.Login;
using DorvaLin.CrossApp.Core.Login.Presets;
using DorvaLin.CrossApp.Core.Modules.Widgets.Settings.SessionList;
using DorvaLin.CrossApp.Core.Pages;
using DorvaLin.CrossApp.gW.Configuration;
using Plugin.CurrentActivity;
using Xunit;

namespace DorvaLin.Tests
{
    [Collection("IOC")]
    public class AndroidAppActivityTests
    {
        /// <summary>
        /// The app view model's current page opens in the activity made for its kind: the login page in
        /// LoginActivity, a page with control content in PageWithControlContentActivity, an app control page in
        /// AppControlPageActivity; each started from the activity in front, with the page's data context id.
        /// </summary>
        [Fact]
        public void AppActivityPicksTheActivityForEachKindOfPage()
        {
            var front = new FrontActivity();
            CrossCurrentActivity.Current.Activity = front;
            var appActivity = new AppActivity();

            var loginPage = new LoginPage(null, null, null, new LoginPresetService(new GwLoginConfiguration()), null, null, null, null, null, null, null, null, null);
            appActivity.CurrentPage = loginPage;
            appActivity.CurrentPage = new SessionListPage(null, null, null, null, null, null, null, null);
            appActivity.CurrentPage = new ControlPage();
            // The same page again opens nothing.
            appActivity.CurrentPage = appActivity.CurrentPage;

            Assert.Equal(new[] { typeof(DorvaLin.Android.Core.Login.LoginActivity), typeof(PageWithControlContentActivity), typeof(AppControlPageActivity) },
                front.Started.ConvertAll(intent => intent.Component));
            Assert.All(front.Started, intent => Assert.False(string.IsNullOrEmpty(intent.GetStringExtra("EXTRA_ACTIVITY_ID"))));
        }

        private sealed class FrontActivity : Activity
        {
            public List<Intent> Started { get; } = new List<Intent>();

            public override void StartActivity(Intent intent)
            {
                Started.Add(intent);
            }
        }

        private sealed class ControlPage : CrossAppControlPage<bool>
        {
            public override IEnumerable<ICrossControl> CreateContent() => new ICrossControl[0];
        }
    }
}
