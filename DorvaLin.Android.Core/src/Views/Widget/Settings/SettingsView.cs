/*
 * Builds the read-state settings screen for a SettingsViewModel. The constructor inflates the
 * Widget_Settings layout into this linear layout, and SetBindings then wires each section's views
 * to view-model properties and commands. SetBindings sets a fresh MvvmCross binding context and
 * gathers every section's bindings into one fluent binding set through the private Bind helpers,
 * applying them together at the end. The selector sub-settings are instead bound straight away
 * through their own SetBindings. Several sections read properties that other sections write
 * through two-way switches, so one toggle can show or hide views elsewhere on the screen.
 */
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.CrossApp.Core.Modules.Widgets.Settings;
using View = Android.Views.View;
using Android.Graphics;
using Android.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Settings
{
	/// <summary>
	/// The attribute ties this view to SettingsViewModel in FormState.Read. The class implements
	/// both the binding-owner and child-owner widget view interfaces, so it receives its view model
	/// through SetBindings and nested widgets through SetChildren.
	/// </summary>
	[WidgetViewFor(typeof(SettingsViewModel), FormState.Read)]
	public sealed class SettingsView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView
	{
		/// <summary>
		/// Auto-create phone call switch, looked up in BindAutoCreatePhoneCall and kept in a field
		/// rather than a local; it stays null until SetBindings has run.
		/// </summary>
		private SwitchCompat _autoCreatePhonecallSwitch;

		public SettingsView(Context context) : base(context)
		{
			// Inflates the settings layout with this view as the root, so every FindViewById call
			// in this class searches the inflated children; none of the lookups can succeed before
			// this has run.
			Inflate(Context, Resource.Layout.Widget_Settings, this);
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			// A new binding context owned by this view, with the given view model as its data
			// context. It is assigned before CreateBindingSet so that the set's bindings attach to
			// this view model.
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			var set = this.CreateBindingSet<SettingsView, SettingsViewModel>();
			// Hard cast: any other WidgetViewModel type throws InvalidCastException here, before
			// any binding is described. The typed instance is needed only by the helpers that
			// reach selector sub-view-models directly.
			var vM = (SettingsViewModel)viewModel;

			// Each helper looks up its section's views and adds descriptions to the shared set.
			// The helpers that also take vM additionally bind selector views immediately, outside
			// the set.
			BindStartAppSetting(set, vM);
			BindCockpitSectionsAvailability(set);
			BindDefaultAppsSetting(set, vM);
			BindDefaultImageQualitySetting(set, vM);
			BindAutoCreatePhoneCall(set);
			BindOfflineSection(set);
			BindSyncSection(set);
			BindAddressBookImport(set);
			BindSendProtocolButton(set);
			BindSendOnlineHelpButton(set);
			BindShowPrivacyPolicyButton(set);
			BindShowSessionListButton(set);
			BindLogoutButton(set);
			BindAboutButton(set);
			BindNotificationSetting(set);
			BindServerInfo(set);
			BindAppInfo(set);
			BindLanguageSetting(set, vM);
			BindSessionSecuritySetting(set, vM);

			// Added after every section's descriptions; see the comment on the method for why the
			// container gets a visibility binding at all.
			TemporarilyBindContainerVisibility(set);

			// Nothing described on the set takes effect until Apply, so every Bind helper above
			// must run before this line.
			set.Apply();
		}

		/*
		 * For some reason, ConstraintLayouts that have no children are displayed improperly (they stretch across their parent, cover some of their sibling views).
		 * By binding Visibility, these problems go away, therefore the next line will be a tmeporary fix. 
		 */
		private void TemporarilyBindContainerVisibility(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			// This is the same settingsChildren container that SetChildren fills; its visibility
			// follows HasChildren through the Visibility converter, one-way from the view model.
			View childCotnainer = FindViewById<View>(Resource.Id.settingsChildren);
			set.Bind(childCotnainer)
			   .For(view => view.Visibility)
			   .To(vm => vm.HasChildren)
			   .WithConversion("Visibility")
			   .OneWay();
		}

		/// <summary>
		/// Binds the app info block: the caption, the version label and text, and the crash-report
		/// opt-in switch with its container.
		/// </summary>
		private void BindAppInfo(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var appInfoCaption = FindViewById<TextView>(Resource.Id.settingsAppInfoCaption);
			set.Bind(appInfoCaption)
				.For(view => view.Text)
				.To(vm => vm.AppInfoCaption);

			TextView appVersionLabel = FindViewById<TextView>(Resource.Id.settingsAppVersionLabel);
			set.Bind(appVersionLabel)
				.For(view => view.Text)
				.To(vm => vm.AppVersionLabel);

			TextView appVersionText = FindViewById<TextView>(Resource.Id.settingsAppVersionText);
			set.Bind(appVersionText)
				.For(view => view.Text)
				.To(vm => vm.AppVersionText);

			TextView sendCrashReportLabel = FindViewById<TextView>(Resource.Id.settingsSendCrashReportSwitchLabel);
			set.Bind(sendCrashReportLabel)
				.For(view => view.Text)
				.To(vm => vm.SendCrashReportLabel);

			var sendCrashReportSwitch = FindViewById<SwitchCompat>(Resource.Id.settingsSendCrashReportSwitch);
			// Two-way, so toggling the switch writes AutoSendCrashReportEnabled back to the view
			// model, and view-model changes move the switch.
			set.Bind(sendCrashReportSwitch)
				.For(s => s.Checked)
				.To(vm => vm.AutoSendCrashReportEnabled)
				.TwoWay();

			// The whole crash-report block, label and switch included, is shown or hidden by
			// AutoSendCrashReportVisible, independent of the switch's checked state.
			var sendCrashReportContainer = FindViewById<View>(Resource.Id.settingsSendCrashReportBlock);
			set.Bind(sendCrashReportContainer)
				.For(view => view.Visibility)
				.To(vm => vm.AutoSendCrashReportVisible)
				.WithConversion("Visibility")
				.OneWay();
		}

		/// <summary>
		/// Binds the notification block. The switch gets two bindings: one for its checked state
		/// and one for whether it can be toggled at all.
		/// </summary>
		private void BindNotificationSetting(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var notificationContainer = FindViewById<View>(Resource.Id.NotificationSetting);
			set.Bind(notificationContainer)
				.For(view => view.Visibility)
				.To(vm => vm.NotificationSettingsVisible)
				.WithConversion("Visibility")
				.OneWay();

			TextView notificationSettingCaption = FindViewById<TextView>(Resource.Id.NotificationSettingCaption);
			set.Bind(notificationSettingCaption)
				.For(view => view.Text)
				.To(vm => vm.NotificationSettingsCaption);

			TextView notificationSwitchCaption = FindViewById<TextView>(Resource.Id.NotificationSwitchCaption);
			set.Bind(notificationSwitchCaption)
				.For(view => view.Text)
				.To(vm => vm.NotificationsEnabledCaption);

			SwitchCompat notificationSwitch = FindViewById<SwitchCompat>(Resource.Id.NotificationSwitch);
			set.Bind(notificationSwitch)
				.For(view => view.Checked)
				.To(vm => vm.NotificationsEnabled)
				.TwoWay();
			// A second binding on the same switch: Enabled follows NotificationSettingsEnabled in
			// the default mode. The switch can therefore be locked while NotificationsEnabled
			// still drives Checked.
			set.Bind(notificationSwitch)
				.For(view => view.Enabled)
				.To(vm => vm.NotificationSettingsEnabled);
		}

		/// <summary>
		/// Binds the server info block as a caption plus four label/value pairs: name, tenant, port
		/// and version. Every binding here is a text binding in the default mode.
		/// </summary>
		private void BindServerInfo(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var serverInfoCaption = FindViewById<TextView>(Resource.Id.settingsServerInfoCaption);
			set.Bind(serverInfoCaption)
				.For(view => view.Text)
				.To(vm => vm.ServerInfoCaption);

			TextView serverNameLabel = FindViewById<TextView>(Resource.Id.settingsServerNameLabel);
			set.Bind(serverNameLabel)
				.For(view => view.Text)
				.To(vm => vm.ServerNameLabel);

			TextView serverNameText = FindViewById<TextView>(Resource.Id.settingsServerNameText);
			set.Bind(serverNameText)
				.For(view => view.Text)
				.To(vm => vm.ServerNameText);

			TextView tenantLabel = FindViewById<TextView>(Resource.Id.settingsTenantLabel);
			set.Bind(tenantLabel)
				.For(view => view.Text)
				.To(vm => vm.ServerTenantLabel);

			TextView tenantText = FindViewById<TextView>(Resource.Id.settingsTenantText);
			set.Bind(tenantText)
				.For(view => view.Text)
				.To(vm => vm.ServerTenantText);

			TextView portLabel = FindViewById<TextView>(Resource.Id.settingsPortLabel);
			set.Bind(portLabel)
				.For(view => view.Text)
				.To(vm => vm.ServerPortLabel);

			TextView portText = FindViewById<TextView>(Resource.Id.settingsPortText);
			set.Bind(portText)
				.For(view => view.Text)
				.To(vm => vm.ServerPortText);

			TextView versionLabel = FindViewById<TextView>(Resource.Id.settingsVersionLabel);
			set.Bind(versionLabel)
				.For(view => view.Text)
				.To(vm => vm.ServerVersionLabel);

			TextView versionText = FindViewById<TextView>(Resource.Id.settingsVersionText);
			set.Bind(versionText)
				.For(view => view.Text)
				.To(vm => vm.ServerVersionText);
		}

		/// <summary>
		/// The caption goes through the shared set, but the selector itself is bound right away
		/// through its own SetBindings, using the StartingAppSetting sub-view-model.
		/// </summary>
		private void BindStartAppSetting(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set, SettingsViewModel viewModel)
		{
			var startAppHeaderText = FindViewById<TextView>(Resource.Id.settingsStartingAppCaption);
			set.Bind(startAppHeaderText)
				.For(view => view.Text)
				.To(vm => vm.StartingAppSettingCaption);

			BindSelectorSettings(viewModel.StartingAppSetting, Resource.Id.SettingsStartingAppSetting);
		}

		/// <summary>
		/// Two visibility levels apply. The whole default-apps group follows
		/// DefaultAppsGroupVisible, and inside it the map-app selector follows
		/// DefaultMapAppSettingVisible, so the selector is also hidden whenever its group is
		/// hidden.
		/// </summary>
		private void BindDefaultAppsSetting(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set, SettingsViewModel viewModel)
		{
			var defaultAppContainer = FindViewById<LinearLayout>(Resource.Id.SettingsDefaultApps);
			set.Bind(defaultAppContainer)
				.For(view => view.Visibility)
				.To(vm => vm.DefaultAppsGroupVisible)
				.WithConversion("Visibility")
				.OneWay();

			var defaultAppsText = FindViewById<TextView>(Resource.Id.SettingsDefaultAppsCaption);
			set.Bind(defaultAppsText)
				.For(view => view.Text)
				.To(vm => vm.DefaultAppsGroupCaption)
				.OneWay();

			var defaultMapAppSetting = FindViewById<SelectorSettingView>(Resource.Id.SettingsDefaultAppsSetting);
			set.Bind(defaultMapAppSetting)
				.For(view => view.Visibility)
				.To(vm => vm.DefaultMapAppSettingVisible)
				.WithConversion("Visibility")
				.OneWay();

			// Uses the view overload with the instance already found above, so the same selector
			// gets both its visibility binding and its own bindings without a second lookup.
			BindSelectorSettings(viewModel.DefaultMapAppSettingViewModel, defaultMapAppSetting);
		}

		private void BindDefaultImageQualitySetting(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set, SettingsViewModel viewModel)
		{
			var caption = FindViewById<TextView>(Resource.Id.DefaultImageQualityCaption);
			set.Bind(caption)
				.For(view => view.Text)
				.To(vm => vm.DefaultImageQualityCaption);

			// Only the caption is in the set; the image quality selector receives
			// DefaultImageQualitySettingViewModel directly, and this section has no visibility
			// binding.
			BindSelectorSettings(viewModel.DefaultImageQualitySettingViewModel, Resource.Id.DefaultImageQualitySetting);
		}

		/// <summary>
		/// The caption text and container visibility go through the set, with the container binding
		/// in the default mode rather than an explicit OneWay. The selector inside is bound
		/// directly.
		/// </summary>
		private void BindLanguageSetting(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set, SettingsViewModel viewModel)
		{
			var languageSettingContainer = FindViewById<LinearLayout>(Resource.Id.LanguageSetting);
			var languageSettingCaption = FindViewById<TextView>(Resource.Id.LanguageSettingCaption);
			set.Bind(languageSettingCaption)
				.For(view => view.Text)
				.To(vm => vm.LanguageCaption);
			set.Bind(languageSettingContainer)
				.For(view => view.Visibility)
				.To(vm => vm.LanguageSelectionVisible)
				.WithConversion("Visibility");

			BindSelectorSettings(viewModel.LanguageSettingsViewModel, Resource.Id.LanguageSettingSelector);
		}

		/// <summary>
		/// Same shape as BindLanguageSetting, with the session security caption, visibility flag
		/// and selector sub-view-model.
		/// </summary>
		private void BindSessionSecuritySetting(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set, SettingsViewModel viewModel)
		{
			var sessionSecurityContainer = FindViewById<LinearLayout>(Resource.Id.SessionSecuritySetting);
			var sessionSecurityCaption = FindViewById<TextView>(Resource.Id.SessionSecuritySettingCaption);
			set.Bind(sessionSecurityCaption)
				.For(view => view.Text)
				.To(vm => vm.SessionSecurityCaption);
			set.Bind(sessionSecurityContainer)
				.For(view => view.Visibility)
				.To(vm => vm.SessionSecurityVisible)
				.WithConversion("Visibility");

			BindSelectorSettings(viewModel.SessionSecuritySettingsViewModel, Resource.Id.SessionSecuritySettingSelector);
		}

		/// <summary>
		/// Looks the selector up by its id and defers to the view overload.
		/// </summary>
		private void BindSelectorSettings(ISelectorSettingViewModel viewModel, int viewId)
		{
			var view = FindViewById<SelectorSettingView>(viewId);
			BindSelectorSettings(viewModel, view);
		}

		private void BindSelectorSettings(ISelectorSettingViewModel viewModel, SelectorSettingView view)
		{
			// The null-conditional call means a layout without the given id leaves that selector
			// unbound instead of throwing. A selector that is found is bound to its sub-view-model
			// immediately, not at set.Apply.
			view?.SetBindings(viewModel);
		}

		private void BindCockpitSectionsAvailability(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			// The whole cockpit section container is shown or hidden by CockpitSectionsVisible.
			View cockpitSectionContainer = FindViewById(Resource.Id.cockpitSectionContainer);
			set.Bind(cockpitSectionContainer)
					.For(c => c.Visibility)
					.To(vm => vm.CockpitSectionsVisible)
					.WithConversion("Visibility")
					.OneWay();

			TextView cockpitSectionsAvailabilityCaption = FindViewById<TextView>(Resource.Id.settingsCockpitSectionsAvailabilityCaption);
			set.Bind(cockpitSectionsAvailabilityCaption)
					.For(c => c.Text)
					.To(vm => vm.CockpitSectionsAvailabilityCaption);
			// The caption's visibility is driven by the caption string itself through the
			// VisibilityString converter, separately from the container flag above.
			set.Bind(cockpitSectionsAvailabilityCaption)
					.For(c => c.Visibility)
					.To(vm => vm.CockpitSectionsAvailabilityCaption)
					.WithConversion("VisibilityString");

			SettingsCockpitSectionsView settingsCockpitSectionsView = FindViewById<SettingsCockpitSectionsView>(Resource.Id.cockpitSections);
			// The sections list takes CockpitSections as its ItemsSource, so its items come from
			// that view-model collection.
			set.Bind(settingsCockpitSectionsView)
					.For(l => l.ItemsSource)
					.To(vm => vm.CockpitSections);
		}

		/// <summary>
		/// All four views of the block are looked up first. The container's visibility follows
		/// AutoCreatePhoneCallAvailable, while the switch writes AutoCreatePhoneCallEnabled back
		/// two-way.
		/// </summary>
		private void BindAutoCreatePhoneCall(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			View autoCreatePhonecallContainer = FindViewById<View>(Resource.Id.settingsAutoCreatePhoneCallBlock);
			TextView autoCreatePhonecallLabel = FindViewById<TextView>(Resource.Id.settingsAutoCreatePhoneCallSwitchLabel);
			TextView autoCreatePhonecallText = FindViewById<TextView>(Resource.Id.settingsAutoCreatePhoneCallSwitchText);
			_autoCreatePhonecallSwitch = FindViewById<SwitchCompat>(Resource.Id.settingsAutoCreatePhoneCallSwitch);

			set.Bind(autoCreatePhonecallContainer)
				.For(b => b.Visibility)
				.To(vm => vm.AutoCreatePhoneCallAvailable)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(autoCreatePhonecallLabel)
				.For(c => c.Text)
				.To(vm => vm.AutoCreatePhoneCallSettingCaption);

			set.Bind(autoCreatePhonecallText)
				.For(s => s.Text)
				.To(vm => vm.AutoCreatePhoneCallSettingSwitchText);

			set.Bind(_autoCreatePhonecallSwitch)
				.For(s => s.Checked)
				.To(vm => vm.AutoCreatePhoneCallEnabled)
				.TwoWay();
		}

		/// <summary>
		/// The offline block is shown according to CurrentUserHasRightToEnableOffline; its offline
		/// switch and dossier-sync parts are bound by the two helpers called at the end.
		/// </summary>
		private void BindOfflineSection(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var offlineContainer = FindViewById<LinearLayout>(Resource.Id.settingsOfflineSection);
			set.Bind(offlineContainer)
				.For(label => label.Visibility)
				.To(vm => vm.CurrentUserHasRightToEnableOffline)
				.WithConversion("Visibility")
				.OneWay();

			var sectionCaption = FindViewById<TextView>(Resource.Id.settingsOfflineSectionCaption);
			set.Bind(sectionCaption)
				.For(label => label.Text)
				.To(vm => vm.OfflineFormLabel);

			BindOfflineSwitch(set);
			BindDossierSync(set);
		}

		private void BindOfflineSwitch(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			TextView settingsOfflineSwitchCaption = FindViewById<TextView>(Resource.Id.settingsOfflineSwitchCaption);
			SwitchCompat settingsOfflineSwitch = FindViewById<SwitchCompat>(Resource.Id.settingsOfflineSwitch);

			set.Bind(settingsOfflineSwitchCaption)
					.For(label => label.Text)
					.To(vm => vm.OfflineSwitchCaption);

			// OfflineEnabled is written here two-way and is also read by BindSyncSection for the
			// sync caption's visibility, so toggling this switch changes that caption as well.
			set.Bind(settingsOfflineSwitch)
					.For(s => s.Checked)
					.To(vm => vm.OfflineEnabled)
					.TwoWay();
		}

		private void BindDossierSync(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			// Despite the local's name, this is the dossier-sync caption, found by its own id.
			TextView settingsOfflineSwitchCaption = FindViewById<TextView>(Resource.Id.settingsDossierSyncSwitchCaption);
			SwitchCompat dossierSyncSwitch = FindViewById<SwitchCompat>(Resource.Id.settingsDossierSyncSwitch);
			LinearLayout dossierSyncContainer = FindViewById<LinearLayout>(Resource.Id.settingsDossierSyncContainer);

			set.Bind(settingsOfflineSwitchCaption)
					.For(label => label.Text)
					.To(vm => vm.DossierOfflineSyncSwitchCaption);

			set.Bind(dossierSyncSwitch)
					.For(s => s.Checked)
					.To(vm => vm.DossierOfflineSyncEnabled)
					.TwoWay();

			// The dossier-sync container has its own visibility flag,
			// DossierOfflineSyncSwitchVisible, nested inside the offline block.
			set.Bind(dossierSyncContainer)
				.For(block => block.Visibility)
				.To(vm => vm.DossierOfflineSyncSwitchVisible)
				.WithConversion("Visibility")
				.OneWay();

			Button dossierSyncSelectTypesButton = FindViewById<Button>(Resource.Id.settingsDossierSyncTypesButton);

			// The button's visibility reads DossierOfflineSyncEnabled, the same property the
			// dossier switch above writes two-way, so toggling the switch also toggles whether the
			// button is shown.
			set.Bind(dossierSyncSelectTypesButton)
				.For(button => button.Visibility)
				.To(vm => vm.DossierOfflineSyncEnabled)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(dossierSyncSelectTypesButton)
				.For(button => button.Text)
				.To(vm => vm.DossierOfflineSelectTypesButtonLabel)
				.OneWay();

			// Click is named as a string target via nameof and bound to
			// DossierOfflineSelectTypesButtonCommand. Every button command in this class uses this
			// same pattern.
			set.Bind(dossierSyncSelectTypesButton)
				.For(nameof(dossierSyncSelectTypesButton.Click))
				.To(vm => vm.DossierOfflineSelectTypesButtonCommand)
				.OneWay();
		}

		/// <summary>
		/// The sync caption takes its text from SyncSectionCaption but its visibility from
		/// OfflineEnabled, which BindOfflineSwitch writes. The mobile sync, sync-now, progress and
		/// info parts follow through the helpers at the end.
		/// </summary>
		private void BindSyncSection(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			TextView settingsSyncSectionCaption = FindViewById<TextView>(Resource.Id.settingsSyncSectionCaption);
			set.Bind(settingsSyncSectionCaption)
				.For(label => label.Text)
				.To(vm => vm.SyncSectionCaption);

			set.Bind(settingsSyncSectionCaption)
				.For(button => button.Visibility)
				.To(vm => vm.OfflineEnabled)
				.WithConversion("Visibility")
				.OneWay();

			BindMobileNetworkSync(set);
			BindSyncNowButton(set);
			BindSyncProgressIndicator(set);
			BindSyncInformation(set);
		}

		/// <summary>
		/// The container, switch and caption are each bound to MobileSyncCapable for visibility, so
		/// all three follow that one flag. The switch's checked state is two-way on
		/// MobileSyncEnabled.
		/// </summary>
		private void BindMobileNetworkSync(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var mobileSyncContainer = FindViewById<LinearLayout>(Resource.Id.settingsOfflineMobileLinearLayout);
			set.Bind(mobileSyncContainer)
				.For(block => block.Visibility)
				.To(vm => vm.MobileSyncCapable)
				.WithConversion("Visibility")
				.OneWay();

			TextView settingsMobileSyncCaption = FindViewById<TextView>(Resource.Id.settingsMobileSyncCaption);
			SwitchCompat settingsMobileSyncSwitch = FindViewById<SwitchCompat>(Resource.Id.settingsMobileSyncSwitch);

			set.Bind(settingsMobileSyncCaption)
				.For(label => label.Text)
				.To(vm => vm.MobileSyncCaption);
			set.Bind(settingsMobileSyncSwitch)
				.For(s => s.Checked)
				.To(vm => vm.MobileSyncEnabled)
				.TwoWay();
			set.Bind(settingsMobileSyncSwitch)
				.For(block => block.Visibility)
				.To(vm => vm.MobileSyncCapable)
				.WithConversion("Visibility")
				.OneWay();
			set.Bind(settingsMobileSyncCaption)
				.For(block => block.Visibility)
				.To(vm => vm.MobileSyncCapable)
				.WithConversion("Visibility")
				.OneWay();
		}

		/// <summary>
		/// The sync-now button takes visibility, text and click command from three separate
		/// properties. The text and command bindings use the default mode.
		/// </summary>
		private void BindSyncNowButton(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			Button syncNowButton = FindViewById<Button>(Resource.Id.settingsSyncNowButton);
			set.Bind(syncNowButton)
				.For(button => button.Visibility)
				.To(vm => vm.SyncNowButtonVisible)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(syncNowButton)
				.For(button => button.Text)
				.To(vm => vm.SyncButtonLabel);

			set.Bind(syncNowButton)
				.For(nameof(syncNowButton.Click))
				.To(vm => vm.SyncDataCommand);
		}

		/// <summary>
		/// The progress block is shown by SyncIsRunning, and its caption text comes from
		/// SyncIsRunningLabel.
		/// </summary>
		private void BindSyncProgressIndicator(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var progressBlock = FindViewById<LinearLayout>(Resource.Id.settingsSyncInProgressBlock);
			set.Bind(progressBlock)
				.For(block => block.Visibility)
				.To(vm => vm.SyncIsRunning)
				.WithConversion("Visibility")
				.OneWay();

			var progressCaption = FindViewById<TextView>(Resource.Id.syncInProgressCaption);
			set.Bind(progressCaption)
				.For(c => c.Text)
				.To(vm => vm.SyncIsRunningLabel);
		}

		/// <summary>
		/// The last-sync label and the details button each have their own visibility flag,
		/// independent of the sync-now button and the progress block.
		/// </summary>
		private void BindSyncInformation(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			TextView settingsLastSyncLabel = FindViewById<TextView>(Resource.Id.settingsLastSyncLabel);
			set.Bind(settingsLastSyncLabel)
				.For(label => label.Text)
				.To(vm => vm.LastSyncedLabel);

			set.Bind(settingsLastSyncLabel)
				.For(label => label.Visibility)
				.To(vm => vm.LastSyncedLabelVisible)
				.WithConversion("Visibility")
				.OneWay();

			Button syncDetailsButton = FindViewById<Button>(Resource.Id.settingsSyncDetailsButton);
			set.Bind(syncDetailsButton)
				.For(button => button.Visibility)
				.To(vm => vm.SyncDetailsButtonVisible)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(syncDetailsButton)
				.For(button => button.Text)
				.To(vm => vm.SyncDetailsButtonLabel)
				.OneWay();

			set.Bind(syncDetailsButton)
				.For(nameof(syncDetailsButton.Click))
				.To(vm => vm.SyncDetailsButtonCommand)
				.OneWay();
		}

		/// <summary>
		/// All views are looked up before any binding is described. An outer container shown by
		/// AddressBookImportIsVisible holds three parts: a start block, an in-progress block and a
		/// dismissible info message.
		/// </summary>
		private void BindAddressBookImport(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var addressbookImportContainer = FindViewById<View>(Resource.Id.settingsAddressBookImportBlock);
			var startImportContainer = FindViewById<View>(Resource.Id.settingsStartImportBlock);
			var importInProgressContainer = FindViewById<View>(Resource.Id.settingsImportInProgressBlock);

			var addressBookImportCaption = FindViewById<TextView>(Resource.Id.settingsAddressBookImportCaption);
			var addressBookImportExplanation = FindViewById<TextView>(Resource.Id.settingsAddressBookImportExplanation);
			var addressBookImportButton = FindViewById<Button>(Resource.Id.settingsAddressBookImportButton);
			var importInProgressIndicator = FindViewById<TextView>(Resource.Id.importInProgressCaption);
			var importInfoMessageContainer = FindViewById<RelativeLayout>(Resource.Id.settingsAddressBookImportInfoMessageContainer);
			var importInfoMessageLine1 = FindViewById<TextView>(Resource.Id.settingsAddressBookImportInfoMessageFirstLine);
			var importInfoMessageLine2 = FindViewById<TextView>(Resource.Id.settingsAddressBookImportInfoMessagSecondLine);
			var importInfoMessageDismissButton = FindViewById<Button>(Resource.Id.settingsAddressBookImportInfoMessageDismissButton);

			set.Bind(addressbookImportContainer)
				.For(b => b.Visibility)
				.To(vm => vm.AddressBookImportIsVisible)
				.WithConversion("Visibility")
				.OneWay();

			// The start block and the in-progress block both read ImportIsRunning, one through
			// InvertedVisibility and one through Visibility, so changing that single flag switches
			// which of the two blocks is displayed.
			set.Bind(startImportContainer)
				.For(b => b.Visibility)
				.To(vm => vm.ImportIsRunning)
				.WithConversion("InvertedVisibility")
				.OneWay();

			set.Bind(importInProgressContainer)
				.For(b => b.Visibility)
				.To(vm => vm.ImportIsRunning)
				.WithConversion("Visibility")
				.OneWay();

			// The info message box has its own flag, AddressBookImportInfoMessageVisible, separate
			// from the import state; its dismiss button at the end runs
			// AddressBookImportDismissInfoMessageButtonCommand.
			set.Bind(importInfoMessageContainer)
				.For(b => b.Visibility)
				.To(vm => vm.AddressBookImportInfoMessageVisible)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(addressBookImportCaption)
				.For(c => c.Text)
				.To(vm => vm.AddressBookImportSectionCaption);

			set.Bind(addressBookImportExplanation)
				.For(c => c.Text)
				.To(vm => vm.AddressBookImportSectionExplanation);

			set.Bind(addressBookImportButton)
				.For(view => view.Text)
				.To(vm => vm.AddressBookImportButtonText);

			// Starting an import goes through AddressBookImportButtonCommand. The view only
			// reflects the result via ImportIsRunning and the info message bindings.
			set.Bind(addressBookImportButton)
				.For(nameof(addressBookImportButton.Click))
				.To(vm => vm.AddressBookImportButtonCommand);

			set.Bind(importInProgressIndicator)
				.For(c => c.Text)
				.To(vm => vm.AddressBookImportUploadInProgressText);

			set.Bind(importInfoMessageLine1)
				.For(view => view.Text)
				.To(vm => vm.LastAddressImportInfoFirstLine);

			set.Bind(importInfoMessageLine2)
				.For(view => view.Text)
				.To(vm => vm.LastAddressImportInfoSecondLine);

			set.Bind(importInfoMessageDismissButton)
				.For(view => view.Text)
				.To(vm => vm.AddressBookImportInfoMessageDismissLabel);

			set.Bind(importInfoMessageDismissButton)
			   .For(nameof(importInfoMessageDismissButton.Click))
			   .To(vm => vm.AddressBookImportDismissInfoMessageButtonCommand);
		}

		/// <summary>
		/// The protocol button has a text binding and a command binding only, with no visibility
		/// flag, so it is shown whenever the layout shows it.
		/// </summary>
		private void BindSendProtocolButton(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var sendAppProtocolButton = FindViewById<Button>(Resource.Id.settingsSendProtocolButton);
			set.Bind(sendAppProtocolButton)
				.For(view => view.Text)
				.To(vm => vm.SendAppProtocolButtonText);

			set.Bind(sendAppProtocolButton)
				.For(nameof(sendAppProtocolButton.Click))
				.To(vm => vm.SendAppProtocolCommand);
		}

		/// <summary>
		/// Unlike the protocol button, this one also has a visibility flag,
		/// IsOnlineHelpButtonVisible; its text and command bindings are explicitly OneWay.
		/// </summary>
		private void BindSendOnlineHelpButton(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var sendOnlineHelpButton = FindViewById<Button>(Resource.Id.settingsOnlineHelpButton);
			set.Bind(sendOnlineHelpButton)
				.For(view => view.Text)
				.To(vm => vm.OnlineHelpButtonCaption)
				.OneWay();

			set.Bind(sendOnlineHelpButton)
				.For(view => view.Visibility)
				.To(vm => vm.IsOnlineHelpButtonVisible)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(sendOnlineHelpButton)
				.For(nameof(sendOnlineHelpButton.Click))
				.To(vm => vm.OnlineHelpButtonCommand)
				.OneWay();
		}

		/// <summary>
		/// Text and command binding only; the button opens the privacy policy through
		/// ShowPrivacyPolicyHtmlViewCommand.
		/// </summary>
		private void BindShowPrivacyPolicyButton(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var showPrivacyPolicyButton = FindViewById<Button>(Resource.Id.settingsPrivacyPolicyButton);
			set.Bind(showPrivacyPolicyButton)
				.For(view => view.Text)
				.To(vm => vm.PrivacyPolicyButtonCaption)
				.OneWay();

			set.Bind(showPrivacyPolicyButton)
				.For(nameof(showPrivacyPolicyButton.Click))
				.To(vm => vm.ShowPrivacyPolicyHtmlViewCommand)
				.OneWay();
		}

		/// <summary>
		/// Like the online help button, the session list button gets text, a visibility flag and a
		/// command, all one-way.
		/// </summary>
		private void BindShowSessionListButton(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var sessionListButton = FindViewById<Button>(Resource.Id.settingsShowSessionListButton);
			set.Bind(sessionListButton)
				.For(view => view.Text)
				.To(vm => vm.SessionListButtonCaption)
				.OneWay();

			set.Bind(sessionListButton)
				.For(view => view.Visibility)
				.To(vm => vm.SessionListButtonVisible)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(sessionListButton)
				.For(nameof(sessionListButton.Click))
				.To(vm => vm.ShowSessionListCommand)
				.OneWay();
		}

		/// <summary>
		/// The logout button has no visibility binding; its click runs LogoutCommand.
		/// </summary>
		private void BindLogoutButton(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			var logoutButton = FindViewById<Button>(Resource.Id.settingsLogoutButton);
			set.Bind(logoutButton)
				.For(view => view.Text)
				.To(vm => vm.LogoutButtonCaption)
				.OneWay();

			set.Bind(logoutButton)
				.For(nameof(logoutButton.Click))
				.To(vm => vm.LogoutCommand)
				.OneWay();
		}

		private void BindAboutButton(MvxFluentBindingDescriptionSet<SettingsView, SettingsViewModel> set)
		{
			// The about entry is looked up as a TextView rather than a Button, yet gets the same
			// string-named Click binding, here to ShowThirdPartyLibraryHtmlViewCommand.
			var showLicensesButton = FindViewById<TextView>(Resource.Id.settingsAboutButton);
			set.Bind(showLicensesButton)
			   .For(view => view.Text)
			   .To(vm => vm.ShowLicensesButtonText);

			set.Bind(showLicensesButton)
			   .For(nameof(showLicensesButton.Click))
			   .To(vm => vm.ShowThirdPartyLibraryHtmlViewCommand);
		}

		/// <summary>
		/// Receives the nested widget views and hands them to ReplaceChildren on settingsChildren,
		/// the container whose visibility TemporarilyBindContainerVisibility ties to HasChildren.
		/// It works on views only and does not touch the binding set.
		/// </summary>
		public void SetChildren(IEnumerable<ICrossWidgetView<View>> children)
		{
			LinearLayout childContainer = FindViewById<LinearLayout>(Resource.Id.settingsChildren);
			childContainer.ReplaceChildren(children);
		}
	}
}
