/*
 * Forwards lifecycle calls from a container view model to every child and, unless
 * HideWhenAllChildrenAreHidden is false, makes the container's visibility depend on whether any
 * tracked child is visible. LoadInitialAsync loads all children concurrently, then builds the
 * tracked-child list and adds HasVisibleChildren to VisibilityAggregator once through a condition
 * token. ApplyContext then subscribes to each tracked child's VisibilityChanged event and
 * reevaluates the token. Each child visibility change reevaluates the token and pulses
 * ChildrenVisibilityChanged. Two flags record that registration and subscription have happened, so
 * subclasses redo them only after loading reached that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.DSL.Model.Widget.Definition;

namespace DorvaLin.Core.Framework.Widget.Container
{
	public abstract class ChildOwnerWidgetViewModel<TWidgetDefinition> : WidgetViewModel<TWidgetDefinition>, IChildOwnerWidgetViewModel where TWidgetDefinition : IBaseWidgetDefinition
	{
		/// <summary>
		/// Children whose visibility decides the container's own; a child that is an inlined child
		/// owner is replaced here by its own children, flattening it one level.
		/// </summary>
		private readonly IList<WidgetViewModel> _visibilityAwareChildren = new List<WidgetViewModel>();

		/// <summary>
		/// Stays null until the first registration, so SetVisibilityBasedOnChildren does nothing
		/// before LoadInitialAsync has run.
		/// </summary>
		private IConditionToken _visibilityBasedOnChildrenToken = null;
		private bool _childrenVisibilityChanged = false;

		public abstract IEnumerable<WidgetViewModel> Children { get; }

		protected ChildOwnerWidgetViewModel()
		{
		}

		public override async Task LoadInitialAsync(IContext context)
		{
			await base.LoadInitialAsync(context);
			
			// Registration runs only after every child has finished loading, and the flag is set
			// afterwards so later child-list changes know to redo it.
			await Task.WhenAll(Children.Select(child => child.LoadInitialAsync(context)));

			UpdateVisibilityAwareChildrenRegistration();

			VisibilityAwareChildrenRegisteredDuringLoading = true;
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);
			
			// Subscribing before the children apply their context lets visibility changes they
			// raise meanwhile reach OnChildVisibilityChanged.
			SubscribeToChildrenVisibility();
			ChildrenVisibilitiesSubscribedDuringLoading = true;

			await Task.WhenAll(Children.Select(child => child.ApplyContext(context)));
		}

		public override void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass)
		{
			base.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);

			foreach (var child in Children)
			{
				child.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
			}
		}

		public override void OnHidden()
		{
			base.OnHidden();

			foreach (var child in Children)
			{
				child.OnHidden();
			}
		}

		public override void OnShownAgain()
		{
			base.OnShownAgain();

			foreach (var child in Children)
			{
				child.OnShownAgain();
			}
		}

		public override void OnBeforeReload()
		{
			// Children are handled before the base here, the reverse of most other notifications.
			foreach (var child in Children)
			{
				child.OnBeforeReload();
			}

			base.OnBeforeReload();
		}

		public override async Task ReloadAsync()
		{
			// Children reload one at a time, each awaited before the next, and the container
			// itself reloads last.
			foreach (var child in Children)
			{
				await child.ReloadAsync();
			}

			await base.ReloadAsync();
		}

		public override void ResetAfterClosingKeptForm()
		{
			base.ResetAfterClosingKeptForm();

			foreach (var child in Children)
			{
				child.ResetAfterClosingKeptForm();
			}
		}

		public override void OnUnload()
		{
			// Handlers are detached first, then children unload, then the container itself.
			UnsubscribeFromChildrenVisibility();

			foreach (var child in Children)
			{
				child.OnUnload();
			}

			base.OnUnload();
		}

		private protected bool VisibilityAwareChildrenRegisteredDuringLoading { get; private set; } = false;

		private protected bool ChildrenVisibilitiesSubscribedDuringLoading { get; private set; } = false;

		/// <summary>
		/// When an override returns false, every registration and subscription helper returns at
		/// once and the token is never created.
		/// </summary>
		protected virtual bool HideWhenAllChildrenAreHidden => true;

		public bool ChildrenVisibilityChanged
		{
			get { return _childrenVisibilityChanged; }
			// Raises PropertyChanged on every set, even for the same value;
			// NotifyChildrenVisibilityChanged relies on this.
			set
			{
				_childrenVisibilityChanged = value;
				OnPropertyChanged(nameof(ChildrenVisibilityChanged));
			}
		}

		private protected void SubscribeToChildrenVisibility()
		{
			if (!HideWhenAllChildrenAreHidden) return;

			foreach(var visibilityAwareChild in _visibilityAwareChildren)
			{
				SubscribeToChildVisibility(visibilityAwareChild);
			}

			SetVisibilityBasedOnChildren();
		}

		private protected void SubscribeToChildVisibility(WidgetViewModel childViewModel)
		{
			if (!HideWhenAllChildrenAreHidden) return;

			childViewModel.VisibilityChanged += OnChildVisibilityChanged;
		}
			
		private protected void UnsubscribeFromChildrenVisibility()
		{
			if (!HideWhenAllChildrenAreHidden) return;

			foreach (var child in Children)
			{
				UnsubscribeFromChildVisibility(child);
			}
		}

		private protected void UnsubscribeFromChildVisibility(WidgetViewModel childViewModel)
		{
			if (!HideWhenAllChildrenAreHidden) return;

			childViewModel.VisibilityChanged -= OnChildVisibilityChanged;
		}

		protected virtual void OnChildVisibilityChanged(object sender, VisibilityChangedArgs args)
		{
			SetVisibilityBasedOnChildren();
			NotifyChildrenVisibilityChanged();
		}

		protected virtual void SetVisibilityBasedOnChildren()
		{
			if (!HideWhenAllChildrenAreHidden) return;

			_visibilityBasedOnChildrenToken?.Reevaluate();
		}

		/// <summary>
		/// False for an empty tracked list, since Any on no elements yields false.
		/// </summary>
		private bool HasVisibleChildren()
		{
			return _visibilityAwareChildren.Any(child => child.Visibility);
		}

		private void NotifyChildrenVisibilityChanged()
		{
			// Setting false then true always produces two notifications, so listeners see a change
			// even when the value was already true.
			ChildrenVisibilityChanged = false;
			ChildrenVisibilityChanged = true;
		}

		private protected void UpdateVisibilityAwareChildrenRegistration()
		{
			if (!HideWhenAllChildrenAreHidden) return;

			// Clearing first means repeated calls rebuild the list instead of adding duplicates.
			_visibilityAwareChildren.Clear();
			foreach (var child in Children)
			{
				RegisterVisibilityAwareChild(child);
			}

			// Created only once, so rebuilding after a child-list change does not add a second
			// condition.
			if (_visibilityBasedOnChildrenToken == null)
			{
				_visibilityBasedOnChildrenToken = VisibilityAggregator.AddConditionFunc(HasVisibleChildren, false);
			}
		}

		private protected void RegisterVisibilityAwareChild(WidgetViewModel childWidgetViewModel)
		{
			if (!HideWhenAllChildrenAreHidden) return;

			// For example, an inlined child owner with children A and B adds A and B, not the
			// owner itself.
			if (childWidgetViewModel is IInlinedChildOwnerWidgetViewModel inlinedChildOwnerChild)
			{
				foreach(var inlinedChild in inlinedChildOwnerChild.Children)
				{
					_visibilityAwareChildren.Add(inlinedChild);
				}
			}
			else
			{
				_visibilityAwareChildren.Add(childWidgetViewModel);
			}
		}

		private protected void UnregisterVisibilityAwareChild(WidgetViewModel childWidgetViewModel)
		{
			if (!HideWhenAllChildrenAreHidden) return;

			if (childWidgetViewModel is IInlinedChildOwnerWidgetViewModel inlinedChildOwnerChild)
			{
				foreach (var inlinedChild in inlinedChildOwnerChild.Children)
				{
					// List.Remove drops only the first matching entry of each child.
					_visibilityAwareChildren.Remove(inlinedChild);
				}
			}
			else
			{
				_visibilityAwareChildren.Remove(childWidgetViewModel);
			}
		}
	}
}
