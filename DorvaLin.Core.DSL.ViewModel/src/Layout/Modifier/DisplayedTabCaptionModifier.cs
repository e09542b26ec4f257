using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.History;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Modifier
{
	[LayoutModifier]
	public class DisplayedTabCaptionModifier : LayoutModifierBase
	{
		/// <summary>
		/// Apps that are not standalone are never in the app network, so only these ids may take
		/// their caption from the in-app definition instead.
		/// </summary>
		private static readonly HashSet<string> NonStandaloneAppIdsWithValidNameAndIcon = new HashSet<string>
		{
			"smartdesign.appselection",
			"smartdesign.report.base",
			"dorvalin.holiday"
		};

		private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
		private readonly IAppNetworkItemRepository _appNetworkItemRepository;
		private readonly IImageProviders _imageProviders;

		public DisplayedTabCaptionModifier(
			IInAppDefinitionRepository inAppDefinitionRepository, 
			IAppNetworkItemRepository appNetworkItemRepository,
			IImageProviders imageProviders)
		{
			_inAppDefinitionRepository = inAppDefinitionRepository;
			_appNetworkItemRepository = appNetworkItemRepository;
			_imageProviders = imageProviders;
		}

		/// <summary>
		/// Tries, in order, the App Selector's group, then the current frame's app, then the newest
		/// matching frame in the tab history; returns null only if all three fail.
		/// </summary>
		public override TabCaption ResolveTabCaption(ITab tab, IHistoryStack tabHistory)
		{
			IFrame currentFrame = tab.CurrentFrame;
			// Both checks are needed: the frame must have been opened as a new tab, and form 0
			// must actually hold an AppSelectorViewModel.
			if (MainFormIsAppSelector(currentFrame)
			    && currentFrame.GetForm(0)?.RootWidget is AppSelectorViewModel appSelectorViewModel)
			{
				IGroupAppNetworkItem groupAppNetworkItem = appSelectorViewModel.Group;
				return new TabCaption(groupAppNetworkItem.Title, groupAppNetworkItem.Icon, groupAppNetworkItem.Color);
			}

			// If appselector is at position of index one (= drilldown to App Selector from app) we want to show the app caption
			if (TryGetCaptionFromFrame(currentFrame, out TabCaption disaplayedCaption))
			{
				return disaplayedCaption;
			}

			// Oh, we're badly lost. Okay, we have no App Selector, no array of valid apps. Let's try the best-match app from our tab history
			return ResolveDisplayedTabCaption(tabHistory);
		}

		private bool MainFormIsAppSelector(IFrame frame)
		{
			// A frame that was not opened as a new tab, or has no columns, cannot have the App
			// Selector as its main form.
			if (frame == null || !frame.SourceNavigationFlags.HasFlag(NavigationFlags.NewTabNavigation) || frame.ColumnCount == 0)
			{
				return false;
			}

			if (frame.ColumnCount == 1)
			{
				return true;
			}

			// With two or more columns, the App Selector counts as main only when the right column
			// was opened as an app (an in-app's initial navigation), not drilled into from an app.
			IFormContainer rightColumnContainer = frame.GetFormContainer(1);
			if (rightColumnContainer == null)
			{
				return false;
			}

			return rightColumnContainer.SourceNavigationFlags.HasFlag(NavigationFlags.AppNavigation);
		}

		private TabCaption ResolveDisplayedTabCaption(IHistoryStack tabHistory)
		{
			TabCaption caption = null;
			// Enumeration stops at the first frame that yields a caption, so the result comes from
			// the first match the history stack visits; it stays null if none matches.
			tabHistory.ApplyOnFrames((IFrame frame, out bool stopEnumeration) =>
			{
				stopEnumeration = TryGetCaptionFromFrame(frame, out caption);
			});

			return caption;
		}

		private bool TryGetCaptionFromFrame(IFrame frame, out TabCaption caption)
		{
			caption = null;

			// A DisplayedInAppFormParameter on the main column's form wins over the frame's own
			// AppId; a null frame gives null and so returns false.
			string inAppId = frame?.GetForm(frame.MainColumn)?.Parameters?.GetParameter<DisplayedInAppFormParameter>()?.InAppId ?? frame?.AppId;
			if (string.IsNullOrEmpty(inAppId))
			{
				return false;
			}

			if (_appNetworkItemRepository.TryGetInApp(inAppId, out IAppNetworkItem appNetworkItem))
			{
				caption = new TabCaption(appNetworkItem.Title, appNetworkItem.Icon, appNetworkItem.Color);
			}
			else if (NonStandaloneAppIdsWithValidNameAndIcon.Contains(inAppId)
			         && _inAppDefinitionRepository.TryGetInApp(inAppId, out InAppDefinition appDefinition))
			{
				caption = new TabCaption(
					title: appDefinition.Name.Value,
					icon: _imageProviders.GetIconImage(appDefinition.Icon, IconImageOptions.Default),
					color: appDefinition.Color ?? Base.Theming.Theme.Current.GetInAppColor(appDefinition.Id));
			}

			return caption != null;
		}
	}
}
