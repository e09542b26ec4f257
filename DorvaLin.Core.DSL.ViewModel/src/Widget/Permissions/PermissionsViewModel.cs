using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
	/// <summary>
	/// This widget is a container for possible individual participants widgets (e.g. organizational, saleid)
	/// </summary>
	public sealed class PermissionsViewModel : CompositeWidgetViewModel
	{
		private readonly IPermissionWidgetViewModelFactory _permissionWidgetViewModelFactory;
		
		/// <summary>
		/// Stays visible even when every child is hidden, so the section itself is governed only by
		/// its own visibility state.
		/// </summary>
		protected override bool HideWhenAllChildrenAreHidden => false;

		public PermissionsViewModel(IPermissionWidgetViewModelFactory permissionWidgetViewModelFactory)
		{
			_permissionWidgetViewModelFactory = permissionWidgetViewModelFactory;
		}

		public override void Initialize()
		{
			base.Initialize();

			VisibilityAggregator.ValueChanged += OnWidgetStateChanged;

			// Readonly and enabled changes are followed only in edit mode; in other modes children
			// keep their own readonly and enabled states.
			if (Mode == Model.Form.FormState.Edit)
			{
				ReadonlyAggregator.ValueChanged += OnWidgetStateChanged;
				EnabledAggregator.ValueChanged += OnWidgetStateChanged;
			}
			// Reminder: do not set "OwnerForm" of the Children here, because Initialize is not called within the form building procedure!
			// Hence, the order of calling OwnerChanged and Initialize is not guaranteed.
		}

		public override async Task LoadInitialAsync(IContext context)
		{
			await base.LoadInitialAsync(context);

			// Children are built only when the primary context item carries a data object;
			// otherwise the section stays empty.
			if (context.TryGetPrimary(out Framework.Context.Item.IContextItemWithDataObject dataContextItem) && dataContextItem.DataObject != null)
			{
				await SetupChildWidgetsAsync(context, dataContextItem.DataObject);
			}
		}

		private async Task SetupChildWidgetsAsync(IContext context, ICoreDataObject coreDataObject)
		{
			var permissionWidgets = _permissionWidgetViewModelFactory.Create(coreDataObject, OwnerForm);
			foreach (var permissionWidget in permissionWidgets)
			{
				AddChildWidget(permissionWidget,
					new Model.Widget.Definition.BaseWidgetDefinition(),
					OwnerForm /* Set before calling LoadInitialAsync, because e.g. the ReadWriteConditions use this information. */);

				// Each child is loaded right after it is added, so it already has its owner form
				// when its own load runs.
				await permissionWidget.LoadInitialAsync(context);
			}
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);

			UpdateChildStates();
		}

		// Say parent Visibility/Readonly/Disabled has changed
		private void OnWidgetStateChanged(object sender, Core.Framework.Condition.ConditionValueChangedArgs eventArgs)
		{
			UpdateChildStates();
		}

		// e.g. when changed Visibility, Readonly, Disabled
		private void UpdateChildStates()
		{
			// Visibility is always copied to every child, while readonly and disabled are copied
			// only when the owner form is in edit mode.
			foreach (var child in Children)
			{
				child.Visibility = Visibility;

				var ownerForm = OwnerForm;

				if (ownerForm?.Mode == Model.Form.FormState.Edit)
				{
					child.Readonly = Readonly;
					child.Disabled = Disabled;
				}
			}
		}

		public override void OnUnload()
		{
			// All three handlers are detached whatever the mode; removing a handler that was never
			// attached does nothing.
			VisibilityAggregator.ValueChanged -= OnWidgetStateChanged;

			ReadonlyAggregator.ValueChanged -= OnWidgetStateChanged;
			EnabledAggregator.ValueChanged -= OnWidgetStateChanged;

			base.OnUnload();
		}
	}
}
