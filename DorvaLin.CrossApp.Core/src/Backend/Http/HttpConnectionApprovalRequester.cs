/*
 * Asks the user, through modal dialogs, whether to accept a server certificate that has trust
 * issues, and returns true only when every issue not already accepted is approved. The two public
 * entry points, one for endpoint logins and one for web views, differ only in the texts of the
 * unknown-authority dialogs and both lead into one private check. That check walks the issues in a
 * fixed order (unknown authority, name mismatch, expired, not yet valid, validity too long) and
 * stops at the first refusal. Each dialog puts the cancel label on the positive action and the
 * proceed label on the negative one, so a Negative result means consent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend.Http.ServerCertificates;

namespace DorvaLin.CrossApp.Core.Backend.Http
{
	public class HttpConnectionApprovalRequester
	{
		private readonly IDialogManager _dialogManager;
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		/// <summary>
		/// Label for the positive button of every dialog; choosing that button rejects the
		/// certificate.
		/// </summary>
		private readonly string _cancelActionLabel;

		public HttpConnectionApprovalRequester(IDialogManager dialogManager, IDeviceInfoProvider deviceInfoProvider, string cancelActionLabel)
		{
			_dialogManager = dialogManager;
			_deviceInfoProvider = deviceInfoProvider;
			_cancelActionLabel = cancelActionLabel;
		}

		/// <summary>
		/// currentServerTrust may be null, in which case no issue is pre-accepted and the
		/// thumbprint comparison is skipped.
		/// </summary>
		public async Task<bool> RequestEndpointServerTrustApprovalAsync(ServerCertificate serverCertificate, Uri uri, ServerTrustConfiguration currentServerTrust = null)
		{
			return await RequestServerTrustApprovalAsync(serverCertificate, uri, currentServerTrust, Strings.TrustSelfSignedCertificateMessageFirstPageForLogin, Strings.TrustSelfSignedCertificateMessageSecondPageForLogin);
		}

		public async Task<bool> RequestWebViewServerTrustApprovalAsync(ServerCertificate serverCertificate, Uri uri, ServerTrustConfiguration currentServerTrust)
		{
			return await RequestServerTrustApprovalAsync(serverCertificate, uri, currentServerTrust, Strings.TrustSelfSignedCertificateMessageFirstPageForWebWidget, Strings.TrustSelfSignedCertificateMessageSecondPageForWebWidget);
		}

		private async Task<bool> RequestServerTrustApprovalAsync(ServerCertificate serverCertificate, Uri uri, ServerTrustConfiguration currentServerTrust, string firstPageTrustText, string secondPageTrustText)
		{
			// A null certificate or an empty issue list passes without showing any dialog.
			if (serverCertificate == null || !serverCertificate.Issues.Any())
				return true;

			// A fresh set, so approvals recorded below are never written back into
			// currentServerTrust.IgnoredIssues.
			var ignoredIssues = new HashSet<ServerCertificateTrustIssue>();
			if (currentServerTrust?.IgnoredIssues != null)
				ignoredIssues.AddRange(currentServerTrust.IgnoredIssues);

			//If the thumbprint of the server changes we do need to trust it again, so allow them to be removed
			if (currentServerTrust != null && !string.Equals(currentServerTrust.TrustedThumbprint, serverCertificate.Certificate.Thumbprint, StringComparison.OrdinalIgnoreCase))
				ignoredIssues.Remove(ServerCertificateTrustIssue.UnknownAuthority);

			// Shows a dialog only when the certificate has the issue and it is not already
			// ignored; a refusal ends the whole check with false, an approval marks the issue
			// ignored. Example: the configuration ignores UnknownAuthority with thumbprint "AB"
			// and the certificate's thumbprint is "ab", so the case-insensitive match keeps it
			// ignored and no dialog appears; with "CD" it was removed above and the two-page
			// dialog is shown.
			async Task<bool> HandleIssueAsync(ServerCertificateTrustIssue issue, Func<Uri, ServerCertificate, Task<bool>> handleIssueFunc)
			{
				if (serverCertificate.Issues.Contains(issue) && !ignoredIssues.Contains(issue))
				{
					if (!await handleIssueFunc(uri, serverCertificate))
						return false;

					ignoredIssues.Add(issue);
				}

				return true;
			}

			// The lambda drops the Uri and passes the entry point's page texts to the two-page
			// approval.
			if (!await HandleIssueAsync(ServerCertificateTrustIssue.UnknownAuthority, async (e, cert) => await RequestApprovalForUnknownAuthorityAsync(cert, firstPageTrustText, secondPageTrustText))) return false;
			if (!await HandleIssueAsync(ServerCertificateTrustIssue.NameMismatch, ShowNameMismatchWarningAsync)) return false;
			if (!await HandleIssueAsync(ServerCertificateTrustIssue.Expired, ShowExpiredValidityWarningAsync)) return false;
			if (!await HandleIssueAsync(ServerCertificateTrustIssue.NotYetValid, ShowFutureValidityWarningAsync)) return false;
			if (!await HandleIssueAsync(ServerCertificateTrustIssue.ValidityTooLong, ShowTooLongValidityWarningAsync)) return false;

			return true;
		}

		/// <summary>
		/// Two-step approval: the first page only leads on, and the second lists the certificate
		/// details before the user connects.
		/// </summary>
		private async Task<bool> RequestApprovalForUnknownAuthorityAsync(ServerCertificate serverCertificate, string firstPageTrustText, string secondPageTrustText)
		{
			var builder = DialogBuilder.CreateDialog(Strings.TrustSelfSignedCertificateMessageFirstPageCaption, firstPageTrustText);
			builder.WithPositiveAction(_cancelActionLabel);
			builder.WithNegativeAction(Strings.TrustSelfSignedCertificateContinueButton);
			var viewModel = builder.Build();

			// Any result other than Negative, the continue button, rejects without showing the
			// second page.
			if (await _dialogManager.ShowDialogAsync(viewModel) != DialogResult.Negative)
			{
				return false;
			}

			//Prepare the dialog dynamically
			var additionalInfoBuilder = new StringBuilder();
			additionalInfoBuilder.AppendLine(secondPageTrustText);
			additionalInfoBuilder.AppendLine();
			additionalInfoBuilder.Append(Strings.TrustSelfSignedCertificateMessageSubject);
			additionalInfoBuilder.AppendLine(serverCertificate.Certificate.Subject);
			additionalInfoBuilder.Append(Strings.TrustSelfSignedCertificateMessageIssuer);
			additionalInfoBuilder.AppendLine(serverCertificate.Certificate.Issuer);
			additionalInfoBuilder.Append(Strings.TrustSelfSignedCertificateMessageExpiresOn);
			// The expiry is converted to local time and formatted with the device culture's date
			// and time patterns.
			additionalInfoBuilder.AppendLine(serverCertificate.Certificate.NotAfter.ToLocalTime().ToString(_deviceInfoProvider.FormatCulture.DateTimeFormat));
			additionalInfoBuilder.Append(Strings.TrustSelfSignedCertificateMessageThumbprint);
			additionalInfoBuilder.AppendLine(serverCertificate.Certificate.Thumbprint);

			var secondPageBuilder = DialogBuilder.CreateDialog(Strings.TrustSelfSignedCertificateMessageSecondPageCaption, additionalInfoBuilder.ToString());
			secondPageBuilder.WithPositiveAction(_cancelActionLabel);
			secondPageBuilder.WithNegativeAction(Strings.ConnectButtonLabel);
			var secondPageViewModel = secondPageBuilder.Build();

			// Negative here is the Connect button, the only outcome that accepts.
			return await _dialogManager.ShowDialogAsync(secondPageViewModel) == DialogResult.Negative;
		}

		private async Task<bool> ShowNameMismatchWarningAsync(Uri uri, ServerCertificate serverCertificate)
		{
			// Reads the simple name from the certificate's subject rather than its issuer, since
			// forIssuer is false.
			var simpleNameOnCert = serverCertificate.Certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false);
			var hostName = uri.Host;

			// If the names match ignoring case, a generic message without names is used; otherwise
			// both are shown, e.g. a certificate for "srv01" reached as "srv02" names both in the
			// formatted message.
			var errorMessage = string.Equals(simpleNameOnCert, hostName, StringComparison.OrdinalIgnoreCase)
				? Strings.SslCertificateInvalidNameMessage
				: string.Format(Strings.SslCertificateHostnameInvalidErrorMessage, simpleNameOnCert, hostName);

			return await ShowWarningAsync(errorMessage);
		}

		private async Task<bool> ShowExpiredValidityWarningAsync(Uri uri, ServerCertificate serverCertificate)
		{
			var expiryDate = serverCertificate.Certificate.NotAfter.ToLocalTime();

			// The local expiry time is rendered with the device's format culture.
			var warningMessage = string.Format(Strings.SslCertificateExpiredErrorMessage, expiryDate.ToString(_deviceInfoProvider.FormatCulture));

			return await ShowWarningAsync(warningMessage);
		}

		/// <summary>
		/// Keeps the handler signature that HandleIssueAsync expects and shows a fixed message.
		/// </summary>
		private async Task<bool> ShowFutureValidityWarningAsync(Uri uri, ServerCertificate serverCertificate)
		{
			return await ShowWarningAsync(Strings.SslCertificateNotValidYetMessage);
		}

		private async Task<bool> ShowTooLongValidityWarningAsync(Uri uri, ServerCertificate serverCertificate)
		{
			return await ShowWarningAsync(Strings.SslCertificateValidityTooLongMessage);
		}
		
		/// <summary>
		/// Shared warning dialog: a general invalid-certificate line, a blank line, then the
		/// specific message; only the Connect button (Negative) returns true.
		/// </summary>
		private async Task<bool> ShowWarningAsync(string message)
		{
			//Prepare the dialog dynamically
			var additionalInfoBuilder = new StringBuilder();
			additionalInfoBuilder.AppendLine(Strings.InvalidSSLCertificateErrorMessage);
			additionalInfoBuilder.AppendLine();
			additionalInfoBuilder.Append(message);

			var secondPageBuilder = DialogBuilder.CreateDialog(Strings.ErrorTitle, additionalInfoBuilder.ToString());
			secondPageBuilder.WithPositiveAction(_cancelActionLabel);
			secondPageBuilder.WithNegativeAction(Strings.ConnectButtonLabel);
			var secondPageViewModel = secondPageBuilder.Build();

			return await _dialogManager.ShowDialogAsync(secondPageViewModel) == DialogResult.Negative;
		}
	}
}
