/*
 * Android document views and web view certificate handling, tested in process without a host. The
 * first test wires the MvvmCross IoC by hand, with a long-click binding and a visibility
 * converter, then binds an inflated action button to a view model and drives it with taps. The
 * second asks the widget view type cache which view classes serve given view models. The third
 * feeds a self-signed certificate, wrapped as an Android SslError, to the platform security
 * manager under a scripted IWebViewSecurity; small test doubles record the handler's answer, the
 * frame's reloads and the approval requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Android.Net.Http;
using Android.Views;
using Android.Webkit;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Android.Core.Converters;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Views.Widget.Document;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.Framework.Common.Cryptography;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Widget.Web;
using LorleRix.Backend.Http.ServerCertificates;
using Xunit;

namespace DorvaLin.Tests
{
    public class AndroidDocumentViewsTests
    {
        /// <summary>
        /// A document action is shown by the button the action views inflate (Widget_Document_Action_Button): its title as
        /// the caption, a tap runs its tap command and a long tap its long tap command, and it is hidden while the action
        /// is not visible (UpdateActionStates hides the actions that don't apply).
        /// </summary>
        [Fact]
        public void DocumentActionButtonShowsTheActionAndRunsItsCommands()
        {
            // Forces the static constructor of the Resource class to run before its Layout value
            // is used for inflation below.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            Cirrious.CrossCore.IoC.MvxSimpleIoCContainer.Initialize();
            // Resolves the existing registry when one is registered already and otherwise creates
            // and registers one; repeated setups in the same process therefore share one registry
            // instead of failing or replacing it.
            if (!Mvx.TryResolve(out IMvxTargetBindingFactoryRegistry registry))
            {
                registry = new MvxTargetBindingFactoryRegistry();
                Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            }
            // Maps the binding target name LongClick to a long-click binding on the view, so the
            // action's long tap command can be bound to the button.
            registry.RegisterCustomBindingFactory("LongClick", (View view) => new MvxViewLongClickBinding(view));
            if (!Mvx.TryResolve(out IMvxValueConverterRegistry converters))
            {
                converters = new MvxValueConverterRegistry();
                Mvx.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            }
            // AddOrOverwrite lets a repeated setup replace the converter; it turns the action's
            // bool Visibility into ViewStates, which the last assertion checks as Gone for false.
            converters.AddOrOverwrite("Visibility", new VisibilityValueConverter());

            // Each command appends its name, so the list holds both which commands ran and their
            // order.
            var runs = new List<string>();
            var action = new DocumentActionViewModel("Edit", new AsyncCommand(() => Record(runs, "tap")), new ImmediateDispatcher(),
                new AsyncCommand(() => Record(runs, "long tap")));
            var activity = new global::Android.App.Activity();
            var view = (DocumentActionView)LayoutInflater.From(activity).Inflate(DorvaLin.Android.Core.Resource.Layout.Widget_Document_Action_Button, null);
            view.SetBindings(action);

            Assert.Equal("Edit", view.Text);
            Assert.Equal(ViewStates.Visible, view.Visibility);
            view.PerformClick();
            // PerformLongClick returns true only when a long-click listener consumed the event, so
            // this also proves the LongClick binding is attached.
            Assert.True(view.PerformLongClick());
            Assert.Equal(new[] { "tap", "long tap" }, runs);
            // Gone, not Invisible, is expected: a hidden action takes no room in the layout.
            action.Visibility = false;
            Assert.Equal(ViewStates.Gone, view.Visibility);
        }

        /// <summary>
        /// The built record summary (a layoutable container holding its headline as a child widget) and the search list
        /// have a view: the widget view lookup over the Android part's registrations finds the layoutable container view
        /// for the summary in read and edit forms, and SearchListView for the search list.
        /// </summary>
        [Fact]
        public void RecordSummaryAndSearchListHaveTheirViews()
        {
            // Built from the Android assembly holding DocumentActionView; with ?. a missing entry
            // gives null, which fails the equality instead of throwing.
            var viewTypes = new WidgetViewTypeCache(typeof(DocumentActionView).Assembly);

            Assert.Equal(typeof(DorvaLin.Android.Core.Views.Widget.Layout.LayoutableContainerWidgetView),
                viewTypes.FindViewTypeEntry(typeof(RecordSummaryViewModel), FormState.Read, FormStyle.Default)?.Type);
            Assert.Equal(typeof(DorvaLin.Android.Core.Views.Widget.Layout.LayoutableContainerWidgetView),
                viewTypes.FindViewTypeEntry(typeof(RecordSummaryViewModel), FormState.Edit, FormStyle.Default)?.Type);
            Assert.Equal(typeof(DorvaLin.Android.Core.Views.Widget.Search.SearchListView),
                viewTypes.FindViewTypeEntry(typeof(SearchListViewModel), FormState.Read, FormStyle.Default)?.Type);
        }

        private static Task Record(List<string> runs, string what)
        {
            runs.Add(what);
            // Returns an already completed task, so each command has finished by the time
            // PerformClick or PerformLongClick returns.
            return Task.CompletedTask;
        }

        /// <summary>
        /// A server certificate error in an embedded web view: a certificate the web view security allows lets the page
        /// go on; a denied one is refused; where the security has no decision the user is asked (RequestApprovalAsync with
        /// the host, port and the certificate's issues) and the frame loads again only once the certificate is approved.
        /// </summary>
        [Fact]
        public void CertificateErrorGoesOnOnlyForAnAllowedOrApprovedCertificate()
        {
            // A self-signed certificate has no known issuer, which is why UnknownAuthority is
            // expected among its issues below.
            var certificate = SelfSignedCertificate();

            var allowing = new TestSecurity { CertificateAction = WebViewSecurityAction.Allow };
            var allowed = HandleSslError(allowing, certificate, "https://allowed.example.test/page", out _);
            Assert.Equal("proceed", allowed.Answer);
            Assert.Empty(allowing.ApprovalRequests);

            var denying = new TestSecurity { CertificateAction = WebViewSecurityAction.Deny };
            Assert.Equal("cancel", HandleSslError(denying, certificate, "https://denied.example.test/page", out _).Answer);

            var approving = new TestSecurity { CertificateAction = WebViewSecurityAction.Default, ApprovalAction = WebViewSecurityAction.Allow };
            var asked = HandleSslError(approving, certificate, "https://approved.example.test:8443/page", out var approvedFrame);
            // In the asked case the handler gets neither answer; an approval shows as one reload
            // of the frame, and a refusal as none.
            Assert.Null(asked.Answer);
            var request = Assert.Single(approving.ApprovalRequests);
            // The port comes from the URL, here an explicit 8443.
            Assert.Equal(("approved.example.test", 8443), (request.Host, request.Port));
            Assert.Contains(ServerCertificateTrustIssue.UnknownAuthority, request.Certificate.Issues);
            Assert.Equal(1, approvedFrame.Reloads);

            var refusing = new TestSecurity { CertificateAction = WebViewSecurityAction.Default, ApprovalAction = WebViewSecurityAction.Deny };
            HandleSslError(refusing, certificate, "https://refused.example.test/page", out var refusedFrame);
            Assert.Single(refusing.ApprovalRequests);
            Assert.Equal(0, refusedFrame.Reloads);
        }

        /// <summary>
        /// Converts the .NET certificate's DER bytes (RawData) into a Java certificate, wraps it in
        /// an Untrusted SslError for the URL, and runs the manager with a fresh handler and frame,
        /// so each case counts its own answer and reloads.
        /// </summary>
        private static TestSslErrorHandler HandleSslError(IWebViewSecurity security, X509Certificate2 certificate, string url, out TestFrame frame)
        {
            var javaCertificate = (Java.Security.Cert.X509Certificate)Java.Security.Cert.CertificateFactory.GetInstance("X.509")
                .GenerateCertificate(new MemoryStream(certificate.RawData));
            var error = new SslError(SslErrorType.Untrusted, new SslCertificate(javaCertificate), url);
            var handler = new TestSslErrorHandler();
            frame = new TestFrame();
            PlatformWebViewSecurityManager.HandleSslError(frame, security, handler, error);
            return handler;
        }

        /// <summary>
        /// A 2048-bit RSA key signed with SHA-256 and PKCS#1 padding; valid from a day ago to 30
        /// days ahead, so the certificate is within its validity period when the test runs.
        /// </summary>
        private static X509Certificate2 SelfSignedCertificate()
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=intranet", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        }

        /// <summary>
        /// ??= keeps the first answer, so a later Proceed or Cancel on the same handler can't
        /// overwrite it.
        /// </summary>
        private sealed class TestSslErrorHandler : SslErrorHandler
        {
            public string Answer { get; private set; }

            public override void Proceed() => Answer ??= "proceed";

            public override void Cancel() => Answer ??= "cancel";
        }

        /// <summary>
        /// Frame double that only counts Reload calls; its other members are null or do nothing.
        /// </summary>
        private sealed class TestFrame : IWebFrameView
        {
            public int Reloads { get; private set; }

            public string StartUrl => null;

            public WebViewNotifiers Notifiers => null;

            public void Stop()
            {
            }

            public void Reload() => Reloads++;
        }

        /// <summary>
        /// Security double: both certificate lookups return CertificateAction, each approval
        /// request is recorded and answered with ApprovalAction, and it never supplies client
        /// certificates or credentials.
        /// </summary>
        private sealed class TestSecurity : IWebViewSecurity
        {
            public WebViewSecurityAction CertificateAction { get; set; }

            public WebViewSecurityAction ApprovalAction { get; set; }

            public List<(string Host, int Port, ServerCertificate Certificate)> ApprovalRequests { get; } = new List<(string, int, ServerCertificate)>();

            /// <summary>
            /// Every host gets Default, so the outcome in these cases is set by CertificateAction
            /// and ApprovalAction alone.
            /// </summary>
            public WebViewSecurityAction GetActionForHost(string host, int port) => WebViewSecurityAction.Default;

            public WebViewSecurityAction GetActionForCertificate(string host, int port, byte[] serverCertificateHash) => CertificateAction;

            public WebViewSecurityAction GetActionForCertificate(string host, int port, ServerCertificate serverCertificate) => CertificateAction;

            public Task<WebViewSecurityAction> RequestApprovalAsync(string host, int port, ServerCertificate serverCertificate)
            {
                ApprovalRequests.Add((host, port, serverCertificate));
                // A completed task, so the approval's answer is available as soon as the manager
                // awaits it.
                return Task.FromResult(ApprovalAction);
            }

            public bool TryGetClientCertificate(string host, int? port, out ICrossCertificateWithPrivateKey clientCertificate)
            {
                clientCertificate = null;
                return false;
            }

            public bool TryGetCredentials(string host, int? port, out WebCredentials credentials)
            {
                credentials = null;
                return false;
            }
        }
    }
}
