/*
 * Shows a RadialMenuViewModel using the base radial menu view. The constructor fixes the menu's
 * sizes and disabled colour. ShowAsync turns up to eight item view models into RadialMenuItems
 * whose clicks run the view model's item command, and it loads the centre image. It then shows the
 * menu either at the default place or at the view model's centre point. Each item's Enabled
 * property is watched so items enable or disable while shown. Those subscriptions are disposed
 * when the menu is shown again or disappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.RadialMenu.Controls;
using DorvaLin.Android.Core.RadialMenu.Parameter;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Android.Core.RadialMenu
{
	public sealed class RadialMenuOverlayView : Controls.RadialMenuView
	{
		/// <summary>
		/// This limit matches the eight default sections and section colours. Extra items are
		/// dropped by Take.
		/// </summary>
		private const int MAX_RADIAL_MENU_ITEMS = 8;
		private readonly IList<IDisposable> _enabledPropertyListeners = new List<IDisposable>();

		public RadialMenuOverlayView(Context context)
			: base(context)
		{
			SetSize(Dimensions.RadialMenuDiameter);
			SetInnerButtonSize(0.2f);
			SetOuterRingSize(0.2f * 2 / 3);
			SetSelectorSize(0.035f);
			SetDisabledSectionColor(Colors.RadialMenuDisabled.ToAndroidColor());
			DidDisappear += OnRadialMenuDidDisappear;
		}

		public async Task ShowAsync(RadialMenuViewModel radialMenuViewModel)
		{
			var openRadialMenuParameter = radialMenuViewModel.Parameter as IOpenRadialMenuOnViewParameter;
			// Parameters that do not carry GestureFinished cause the menu not to be shown at all.
			if (openRadialMenuParameter == null)
			{
				return;
			}

			// Disposing the previous subscriptions first keeps earlier menu items from still
			// reacting to Enabled changes.
			UnsubscribeFromRadialMenuItems();

			// ToList runs CreateRadialMenuItem, and with it each subscription, immediately and
			// before the await below.
			var radialMenuItemViews = radialMenuViewModel.Items
				.Take(MAX_RADIAL_MENU_ITEMS)
				.Select(radialMenuItemViewModel => CreateRadialMenuItem(radialMenuViewModel, radialMenuItemViewModel))
				.ToList();

			var centerImageDrawable = await radialMenuViewModel.CenterImage.GetDrawableAsync();

			var displayBehaviour = openRadialMenuParameter.GestureFinished
				? RadialMenuDisplayBehaviour.AutoMove
				: RadialMenuDisplayBehaviour.SemiAutoMove;

			// CrossPoint.Origin is taken to mean no centre point was given, so the overload
			// without coordinates is used.
			if (radialMenuViewModel.CenterPoint.Equals(CrossPoint.Origin))
			{
				Show(radialMenuItemViews, 2, centerImageDrawable, displayBehaviour);
			}
			else
			{
				// The point is converted through the Context before its X and Y are passed.
				var centerPoint = radialMenuViewModel.CenterPoint.ToNativePoint(Context);
				Show(radialMenuItemViews, 2, centerImageDrawable, centerPoint.X, centerPoint.Y, displayBehaviour);
			}
		}

		private RadialMenuItem CreateRadialMenuItem(RadialMenuViewModel radialMenuViewModel, RadialMenuItemViewModel radialMenuItemViewModel)
		{
			var icon = radialMenuItemViewModel.Icon;
			var color = radialMenuItemViewModel.Color.ToAndroidColor();

			var menuItem = new RadialMenuItem(
				radialMenuItemViewModel.Title,
				icon,
				new OnRadialMenuItemClickListener(() => radialMenuViewModel.ExecuteItemCommand.ExecuteAsync(radialMenuItemViewModel)),
				radialMenuItemViewModel.Enabled,
				color
			);

			// The callback receives each new Enabled value and toggles the same menuItem instance.
			// The returned IDisposable is kept so the subscription can be ended later.
			var enabledPropertyListener = PropertyListener.Create<RadialMenuItemViewModel, bool>(radialMenuItemViewModel, viewModel => viewModel.Enabled, value =>
			{
				if (value)
				{
					EnableItem(menuItem);
				}
				else
				{
					DisableItem(menuItem);
				}
			});
			_enabledPropertyListeners.Add(enabledPropertyListener);

			return menuItem;
		}

		private void OnRadialMenuDidDisappear(object sender, RadialMenuItem radialMenuItem)
		{
			UnsubscribeFromRadialMenuItems();
		}

		private void UnsubscribeFromRadialMenuItems()
		{
			foreach (var enabledPropertyListener in _enabledPropertyListeners)
			{
				enabledPropertyListener.Dispose();
			}

			_enabledPropertyListeners.Clear();
		}
	}
}
