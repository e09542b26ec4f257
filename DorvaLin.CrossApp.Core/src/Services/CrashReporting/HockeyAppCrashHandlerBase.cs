/*
 * Decides at startup what happens to crash reports left in a platform folder, then starts the
 * crash reporter through a subclass hook. StartAsync lists valid report files, gets a decision,
 * then applies it. The decision comes from a stored auto-send flag, a shortcut when every report
 * is already approved, or a three-button dialog. It passes through a shared TaskCompletionSource
 * that the dialog commands complete. Approval stores the current report names as a JSON list in
 * value storage, while refusal deletes each listed file not on that list; any exception is logged,
 * not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Logging;
using VelreRa.Storage;
using Newtonsoft.Json;
using DorvaLin.Core.Base.Feature.DataProvider.BuildTypes;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Storage;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.CrossApp.Core.Services.CrashReporting
{
	public abstract class HockeyAppCrashHandlerBase : ICrashHandler
	{
		private static readonly ILogger Logger = LogManager.Get<HockeyAppCrashHandlerBase>();

		private const string SERVER_URL = "https://crashreporting.example/";

		protected const string HockeyAppID = "YOUR_HOCKEYAPP_APP_ID";

		private const string KEY_AUTO_SEND_CRASH_REPORTS = "AutoSendCrashReports";
		private const string KEY_APPROVED_CRASH_REPORTS = "ApprovedCrashReports";

		protected readonly string CurrentVersion;

		private readonly IDialogManager _dialogManager;
		private readonly IValueStorage _valueStorage;
		protected readonly IStorageProvider StorageProvider;
		private readonly IBuildTypeProvider _buildTypeProvider;

		/// <summary>
		/// Listed report names minus those starting with a dot; prompting and approval use these,
		/// while deletion works on the full file list in _currentlySavedReports.
		/// </summary>
		private IReadOnlyList<string> _currentlySavedReportNames;
		private IReadOnlyList<ICrossPlatformFile> _currentlySavedReports;

		private bool _initialized;

		/// <summary>
		/// Shared by RequestReportSendDecisionAsync, the dialog commands and
		/// HandleSendDecisionAsync; reset to null once the decision is handled.
		/// </summary>
		private TaskCompletionSource<CrashReportSendResponse> _dialogCompletionSource;

		protected abstract ICrossPlatformFolder HockeyAppFolder { get; }

		/// <summary>
		/// Appends the upper-cased build type name to SERVER_URL, so a build type named Release
		/// gives the base address followed by RELEASE.
		/// </summary>
		protected string HockeyServerUrl => SERVER_URL + _buildTypeProvider.BuildType.ToString().ToUpperInvariant();

		protected abstract string AppName { get; }

		protected HockeyAppCrashHandlerBase(
			IDialogManager dialogManager,
			IValueStorage valueStorage,
			IAppInfoProvider appInfoProvider,
			IStorageProvider storageProvider,
			IBuildTypeProvider buildTypeProvider)
		{
			CurrentVersion = appInfoProvider.ProductInvariantVersion;
			_dialogManager = dialogManager;
			_valueStorage = valueStorage;
			StorageProvider = storageProvider;
			_buildTypeProvider = buildTypeProvider;
		}

		public async Task StartAsync()
		{
			try
			{
				// The flag is set at the end of InitializeAsync, so any call after that returns
				// here.
				if (_initialized)
				{
					return;
				}

				await InitializeAsync();

				// Order matters: the decision must be set before HandleSendDecisionAsync awaits
				// it, and the reporter starts only after unapproved reports may have been deleted.
				await RequestReportSendDecisionAsync();
				await HandleSendDecisionAsync();

				StartHockeyApp();
			}
			catch (Exception e)
			{
				Logger.Error("Failed starting crash handler.", e);
			}
		}

		private async Task InitializeAsync()
		{
			_currentlySavedReports = await GetCurrentlySavedReportsAsync();
			_currentlySavedReportNames = _currentlySavedReports
				.Select(file => file.Name)
				.Where(fileName => !fileName.StartsWith(".", StringComparison.Ordinal))
				.ToList();
			_initialized = true;
		}

		private async Task<IReadOnlyList<ICrossPlatformFile>> GetCurrentlySavedReportsAsync()
		{
			var files = await HockeyAppFolder.GetFilesAsync();
			var crashReports = files.Where(file => IsValidCrashReport(file.Name)).ToList();

			return crashReports;
		}

		private async Task RequestReportSendDecisionAsync()
		{
			_dialogCompletionSource = new TaskCompletionSource<CrashReportSendResponse>(CrashReportSendResponse.No);

			// With auto-send stored as true, a dialog appears only if reports exist, and the
			// answer is always Always, which re-stores the flag and re-approves the current names.
			if (_valueStorage.TryGetBool(KEY_AUTO_SEND_CRASH_REPORTS, out bool autoSend) && autoSend)
			{
				if (_currentlySavedReportNames.Any())
				{
					await _dialogManager.ShowDialogAsync(
						string.Format(Strings.CrashReportPopUpTitle, AppName),
						Strings.CrashReportCheckForAppUpdateMessageStandalone);
				}

				_dialogCompletionSource.SetResult(CrashReportSendResponse.Always);
				return;
			}

			// No names means No, which can still delete dot-prefixed files; a fully approved set
			// means Once without prompting.
			if (!_currentlySavedReportNames.Any())
			{
				_dialogCompletionSource.SetResult(CrashReportSendResponse.No);
			}
			else if (AreAllReportsAlreadyApproved())
			{
				_dialogCompletionSource.SetResult(CrashReportSendResponse.Once);
			}
			else
			{
				var dialog = DialogBuilder.CreateDialog(string.Format(Strings.CrashReportPopUpTitle, AppName), $"{Strings.CrashReportPopUpMessage} {Strings.CrashReportCheckForAppUpdateMessageAdditionalText}")
					.WithPositiveAction(Strings.CrashReportPopUpSend, ApproveCommand)
					.WithNeutralAction(Strings.CrashReportPopUpAlwaysSend, ApproveAlwaysCommand)
					.WithNegativeAction(Strings.CrashReportPopUpNoSend, DeleteCommand)
					.Build();

				// The dialog's commands resolve the completion source; if it closes without a
				// button, the decision falls back to "No".
				await _dialogManager.ShowDialogAsync(dialog);
				_dialogCompletionSource.TrySetResult(CrashReportSendResponse.No);
			}
		}

		/// <summary>
		/// Example: names a.dmp and b.dmp with stored list [a.dmp] give false, so the dialog is
		/// shown; an empty name list also gives false.
		/// </summary>
		private bool AreAllReportsAlreadyApproved()
		{
			if (!_currentlySavedReportNames.Any()) return false;
			var approvedReports = ReadApprovedReports();
			return _currentlySavedReportNames.All(crashFile => approvedReports.Contains(crashFile));
		}

		private ICommand ApproveAlwaysCommand
		{
			get
			{
				// Each read of the property builds a new command; running it completes the pending
				// decision with Always.
				return new SimpleCommand(() =>
				{
					_dialogCompletionSource.SetResult(CrashReportSendResponse.Always);
				});
			}
		}

		private ICommand ApproveCommand
		{
			get
			{
				return new SimpleCommand(() =>
				{
					_dialogCompletionSource.SetResult(CrashReportSendResponse.Once);
				});
			}
		}

		private ICommand DeleteCommand
		{
			get
			{
				return new SimpleCommand(() =>
				{
					_dialogCompletionSource.SetResult(CrashReportSendResponse.No);
				});
			}
		}

		private async Task HandleSendDecisionAsync()
		{
			// With no completion source, the decision is No.
			var sendResponse = await (_dialogCompletionSource?.Task ?? Task.FromResult(CrashReportSendResponse.No));

			switch (sendResponse)
			{
				case CrashReportSendResponse.Always:
					_valueStorage.StoreBool(KEY_AUTO_SEND_CRASH_REPORTS, true);
					ApproveAllCurrentlySavedCrashReports();
					break;
				case CrashReportSendResponse.Once:
					ApproveAllCurrentlySavedCrashReports();
					break;
				// Example: files a.dmp, b.dmp and .x with approved list [a.dmp] leave only a.dmp
				// in the folder.
				case CrashReportSendResponse.No:
					await DeleteAllUnapprovedCrashReportsAsync();
					break;
			}

			_dialogCompletionSource = null;
		}

		private void ApproveAllCurrentlySavedCrashReports()
		{
			// Overwrites the stored list with the current names instead of merging, so approvals
			// for files no longer present are dropped.
			StoreApprovedReports(_currentlySavedReportNames);
		}

		private async Task DeleteAllUnapprovedCrashReportsAsync()
		{
			var approvedReports = ReadApprovedReports();

			var crashReportsToDelete = _currentlySavedReports.Where(file => !approvedReports.Contains(file.Name));

			foreach (var file in crashReportsToDelete)
			{
				await file.DeleteAsync();
			}
		}

		private IReadOnlyList<string> ReadApprovedReports()
		{
			// A missing key or JSON that fails to parse gives an empty list, which leaves every
			// report unapproved.
			if (!_valueStorage.TryGetString(KEY_APPROVED_CRASH_REPORTS, out string approvedReportsSerialized))
			{
				return Array.Empty<string>();
			}

			try
			{
				return JsonConvert.DeserializeObject<List<string>>(approvedReportsSerialized);
			}
			catch
			{
				return Array.Empty<string>();
			}
		}

		private void StoreApprovedReports(IReadOnlyList<string> approvedReports)
		{
			// A null or empty list, or a serialization failure, stores an empty JSON array
			// instead.
			if (approvedReports == null || !approvedReports.Any())
			{
				ClearApprovedReports();
				return;
			}

			try
			{
				var serialized = JsonConvert.SerializeObject(approvedReports);
				_valueStorage.StoreString(KEY_APPROVED_CRASH_REPORTS, serialized);
			}
			catch
			{
				ClearApprovedReports();
			}
		}

		protected void ClearApprovedReports()
		{
			_valueStorage.StoreString(KEY_APPROVED_CRASH_REPORTS, "[]");
		}

		/// <summary>
		/// Subclass filter deciding which files in HockeyAppFolder count as crash reports at all.
		/// </summary>
		protected abstract bool IsValidCrashReport(string filename);

		protected abstract void StartHockeyApp();

		private enum CrashReportSendResponse
		{
			Always,
			Once,
			No
		}
	}
}
