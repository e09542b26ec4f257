/*
 * Keeps a replaceable, editable child list and keeps the base class's visibility tracking in step
 * with it. SetChildren unsubscribes, swaps the whole list, redoes registration and subscription
 * only where loading already did them, applies any block-style override, then notifies. AddChild
 * and RemoveChildAt change registration at once, but subscribe, reevaluate and notify only after
 * ApplyContext has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Definition;

namespace DorvaLin.Core.Framework.Widget.Container
{
	public abstract class ContainerViewModel<TWidgetDefinition> : ChildOwnerWidgetViewModel<TWidgetDefinition>, IContainerViewModel
		where TWidgetDefinition : IBaseWidgetDefinition
	{
		private List<WidgetViewModel> _children = new List<WidgetViewModel>();

		protected ContainerViewModel() : base()
		{
		}

		public override IEnumerable<WidgetViewModel> Children => _children;

		public void SetChildren(IReadOnlyList<WidgetViewModel> childWidgetViewModels)
		{
			OnBeforeSetChildren();

			// Copies the caller's list, so later changes to it do not alter Children and this list
			// can be changed by AddChild and RemoveChildAt.
			_children = new List<WidgetViewModel>(childWidgetViewModels);

			OnAfterSetChildren();
			OnPropertyChanged(nameof(Children));
		}

		/// <summary>
		/// A negative position appends; a position above the count makes List.Insert throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void AddChild(WidgetViewModel widgetViewModel, int position = -1)
		{
			if (position < 0)
			{
				_children.Add(widgetViewModel);
			}
			else
			{
				_children.Insert(position, widgetViewModel);
			}

			OnAfterChildAdded(widgetViewModel);
		}

		public void RemoveChildAt(int position)
		{
			// Out-of-range positions are ignored, e.g. RemoveChildAt(3) with three children does
			// nothing.
			if (position < 0 || position >= _children.Count) return;

			var childViewModel = _children[position];
			_children.RemoveAt(position);

			OnAfterChildRemoved(childViewModel);
		}

		protected virtual void OnBeforeSetChildren()
		{
			UnsubscribeFromChildrenVisibility();
		}

		protected virtual void OnAfterSetChildren()
		{
			if (VisibilityAwareChildrenRegisteredDuringLoading)
			{
				UpdateVisibilityAwareChildrenRegistration();
			}

			if (ChildrenVisibilitiesSubscribedDuringLoading)
			{
				SubscribeToChildrenVisibility();
			}
			
			UpdateChildrenBlockStyles();
		}

		protected virtual void OnAfterChildAdded(WidgetViewModel widgetViewModel)
		{
			RegisterVisibilityAwareChild(widgetViewModel);

			if (ChildrenVisibilitiesSubscribedDuringLoading)
			{
				SubscribeToChildVisibility(widgetViewModel);
				SetVisibilityBasedOnChildren();
				OnPropertyChanged(nameof(Children));
			}
		}

		protected virtual void OnAfterChildRemoved(WidgetViewModel widgetViewModel)
		{
			UnregisterVisibilityAwareChild(widgetViewModel);

			if (ChildrenVisibilitiesSubscribedDuringLoading)
			{
				UnsubscribeFromChildVisibility(widgetViewModel);
				SetVisibilityBasedOnChildren();
				OnPropertyChanged(nameof(Children));
			}
		}

		protected virtual BlockStyle? ChildrenBlockStyleOverride => null;

		/// <summary>
		/// Applied only from SetChildren, so children added later through AddChild keep their own
		/// block style.
		/// </summary>
		private void UpdateChildrenBlockStyles()
		{
			if (ChildrenBlockStyleOverride != null)
			{
				SetChildrenBlockStyles(Children, ChildrenBlockStyleOverride.Value);
			}
		}

		/// <summary>
		/// Recurses into every nested child owner, so the override reaches all descendants; null
		/// children are skipped.
		/// </summary>
		private void SetChildrenBlockStyles(IEnumerable<WidgetViewModel> children, BlockStyle blockStyle)
		{
			if (children == null) return;

			foreach (var child in children)
			{
				if (child != null)
				{
					child.BlockStyle = blockStyle;
					if (child is IChildOwnerWidgetViewModel childOwnerWidgetViewModel)
					{
						SetChildrenBlockStyles(childOwnerWidgetViewModel.Children, blockStyle);
					}
				}
			}
		}
	}
}
