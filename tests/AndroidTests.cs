using System;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Features.DesktopShortcut.Configuration;
using Xunit;

namespace DorvaLin.Tests
{
    public class AndroidDesktopShortcutTests
    {
        /// <summary>
        /// The widget configuration JSON: both blocks with their items; items lacking a field or with a blank
        /// caption are skipped; a block without "items" has null items; a missing header colour takes the default.
        /// </summary>
        [Fact]
        public void ParserReadsBlocksAndSkipsIncompleteItems()
        {
            var configuration = DesktopShortcutConfigurationParser.ParseConfigurationJson(@"{
                ""emptyMessage"": ""Nothing here"",
                ""headerColor"": ""#FF336699"",
                ""app"": { ""title"": ""Apps"", ""items"": [
                    { ""icon"": ""app.png"", ""background"": ""#FF112233"", ""caption"": ""Contacts"", ""command"": ""open:contacts"" },
                    { ""icon"": ""app.png"", ""background"": ""#FF112233"", ""caption"": "" "", ""command"": ""open:blank"" },
                    { ""icon"": ""app.png"", ""caption"": ""No colour"", ""command"": ""open:none"" },
                    ""not an object"" ] },
                ""type"": { ""title"": ""Types"" } }");

            Assert.Equal("Nothing here", configuration.EmptyMessage);
            Assert.Equal(unchecked((int)0xFF336699), configuration.HeaderColor);
            Assert.Equal("Apps", configuration.App.Title);
            var item = Assert.Single(configuration.App.Items);
            Assert.Equal(("Contacts", "open:contacts", "app.png", unchecked((int)0xFF112233)), (item.Caption, item.Command, item.IconPath, item.BackgroundColor));
            Assert.Equal("Types", configuration.Type.Title);
            Assert.Null(configuration.Type.Items);

            var defaults = DesktopShortcutConfigurationParser.ParseConfigurationJson(@"{ ""app"": {} }");
            Assert.Equal("", defaults.EmptyMessage);
            Assert.Empty(defaults.Type.Items);
            Assert.Null(DesktopShortcutConfigurationParser.ParseConfigurationJson(""));
            Assert.ThrowsAny<Exception>(() => DesktopShortcutConfigurationParser.ParseConfigurationJson("{ not json"));
        }
    }

    public class AndroidResourceTests
    {
        /// <summary>
        /// A layout of the app's resources inflates to its views, which FindViewById finds by the generated ids.
        /// </summary>
        [Fact]
        public void LayoutInflatesToViewsFoundByGeneratedIds()
        {
            // The ids are constants; the app's assembly is loaded as it is in the host, where the app runs from it.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            var activity = new global::Android.App.Activity();
            activity.SetContentView(DorvaLin.Android.Core.Resource.Layout.Activity_Login);

            Assert.IsType<LinearLayout>(activity.ContentView);
            Assert.IsType<RelativeLayout>(activity.FindViewById<View>(DorvaLin.Android.Core.Resource.Id.loginRoot));
            Assert.IsType<ProgressBar>(activity.FindViewById<View>(DorvaLin.Android.Core.Resource.Id.loginProgressBar));
            Assert.Equal(ViewGroup.LayoutParams.MatchParent, activity.FindViewById<View>(DorvaLin.Android.Core.Resource.Id.loginFormContainer).LayoutParameters.Width);
        }
    }

    public class AndroidBindingTests
    {
        /// <summary>
        /// The credentials step of the login binds its fields to the view model both ways through the fluent binding
        /// set: the view shows the model's user name, typing changes the model, and a change of the model shows.
        /// </summary>
        [Fact]
        public void FluentBindingSetBindsTextBothWays()
        {
            var activity = new global::Android.App.Activity();
            var view = (DorvaLin.Android.Core.Login.Fragments.LoginCredentialsFragmentView)global::Android.Views.LayoutInflater.From(activity)
                .Inflate(DorvaLin.Android.Core.Resource.Layout.Login_CredentialsFragment, null);
            var viewModel = new DorvaLin.CrossApp.Core.Login.Fragments.LoginCredentialsFragmentViewModel(
                null, new Endpoint(), null, new DorvaLin.CrossApp.Core.Login.LoginData.Builder("http://127.0.0.1:1").WithUsername("anna").Build(), new DorvaLin.CrossApp.gW.Strings.AppSpecificStringsGw());

            view.SetBindings(viewModel);
            activity.SetContentView(view);
            new global::Android.App.Instrumentation().CallActivityOnResume(activity);
            var username = view.FindViewById<DorvaLin.Android.Core.Login.Views.LoginInputView>(DorvaLin.Android.Core.Resource.Id.usernameInput);
            var field = username.FindViewById<EditText>(DorvaLin.Android.Core.Resource.Id.inputField);

            Assert.Equal("anna", field.Text);
            field.TypeText("ben");
            Assert.Equal("ben", viewModel.Username);
            viewModel.Username = "carl";
            Assert.Equal("carl", field.Text);
        }

        /// <summary>The server address the user entered; the step shows it above the fields.</summary>
        private sealed class Endpoint : DorvaLin.CrossApp.Core.Session.Endpoint.ISessionEndpoint
        {
            public string OriginalAddress => "http://127.0.0.1:1";

            public Uri RestUri => new Uri(OriginalAddress);

            public LorleRix.Backend.Http.ServerCertificates.ServerTrustConfiguration CustomServerTrust => null;

            public DorvaLin.CrossApp.Core.Session.SerializedSessionParameters Serialize() => throw new NotSupportedException();
        }
    }
}
