/*
 * Badge whose text mirrors a form field's string value. ApplyContext builds a field definition
 * from the badge's Ref and has the widget factory create a view model for it. It passes a custom
 * factory that answers any FieldWidgetDefinition with a FieldBadgeFieldViewModel. After the field
 * loads and takes the context, a listener on StringValue keeps Text current. Text is set on the
 * main thread and raises Changed except when the initial value was ready synchronously. OnUnload
 * disposes the listener, unloads the field view model, then runs the base unload.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Definition.Summary;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges
{
	public class FieldBadgeViewModel : BadgeViewModelBase<IFieldBadgeDefinition>
	{
		private readonly IWidgetViewModelFactory _widgetViewModelFactory;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IImageProviders _imageProviders;

		private IFieldViewModel _fieldViewModel;
		private IDisposable _fieldValueListener;

		public FieldBadgeViewModel(IScriptEvaluatorFactory scriptEvaluatorFactory, IMainThreadDispatcher mainThreadDispatcher, IWidgetViewModelFactory widgetViewModelFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders)
			: base(scriptEvaluatorFactory, mainThreadDispatcher)
		{
			_widgetViewModelFactory = widgetViewModelFactory;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_imageProviders = imageProviders;
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);

			// Only Ref is copied; every other field setting keeps its default.
			var fieldDefinition = new FieldWidgetDefinition
			{
				Ref = Definition.Ref,
			};

			// The as cast yields null if the created widget is not an IFieldViewModel; the badge
			// then keeps empty text and no listener is made.
			_fieldViewModel = _widgetViewModelFactory.CreateWidgetViewModel(fieldDefinition, OwnerForm, null, null, new FieldBadgeCustomWidgetFactory(MainThreadDispatcher, _objectTypeDefinitionRepository, _imageProviders, ScriptEvaluatorFactory)) as IFieldViewModel;

			if (_fieldViewModel != null)
			{
				// Initial load completes before ApplyContext starts, and both finish before the
				// listener is attached.
				await _fieldViewModel.LoadInitialAsync(context);
				var applyContextTask = _fieldViewModel.ApplyContext(context);
				// Same rule as the base color update: tested before awaiting, so a synchronously
				// finished ApplyContext leaves raiseChange false and the first text set raises no
				// Changed.
				bool raiseChange = !applyContextTask.IsCompleted;
				await applyContextTask;

				// The returned disposable is kept so OnUnload can end the subscription; the
				// following line sets the text from the field's current value.
				_fieldValueListener = PropertyListener.Create(_fieldViewModel, viewModel => viewModel.StringValue, OnFieldValueChanged);
				UpdateText(_fieldViewModel?.StringValue, raiseChange);
			}
		}

		private void OnFieldValueChanged(string fieldValue)
		{
			// Every later field value change raises Changed.
			UpdateText(fieldValue, true);
		}

		private void UpdateText(string text, bool raiseChange)
		{
			MainThreadDispatcher.Invoke(() =>
			{
				// Null becomes empty text, matching the Text getter.
				Text = text ?? string.Empty;

				if (raiseChange)
				{
					RaiseChangedEvent();
				}
			});
		}

		public override void OnUnload()
		{
			// Each reference is nulled after release, so a repeated OnUnload skips it.
			if (_fieldValueListener != null)
			{
				_fieldValueListener.Dispose();
				_fieldValueListener = null;
			}

			if (_fieldViewModel != null)
			{
				_fieldViewModel.OnUnload();
				_fieldViewModel = null;
			}

			base.OnUnload();
		}

		private class FieldBadgeCustomWidgetFactory : ICustomWidgetFactory
		{
			private readonly IMainThreadDispatcher _mainThreadDispatcher;
			private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
			private readonly IImageProviders _imageProviders;
			private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;

			/// <summary>
			/// Always true, so the widget factory is told to prefer this factory over its default
			/// creation.
			/// </summary>
			public bool HasPrecedenceOverDefaultWidgetCreation => true;

			public FieldBadgeCustomWidgetFactory(IMainThreadDispatcher mainThreadDispatcher, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders, IScriptEvaluatorFactory scriptEvaluatorFactory)
			{
				_mainThreadDispatcher = mainThreadDispatcher;
				_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
				_imageProviders = imageProviders;
				_scriptEvaluatorFactory = scriptEvaluatorFactory;
			}

			public bool TryCreate<TWidgetDefinition>(TWidgetDefinition widgetDefinition, IFormViewModel formViewModel, out WidgetViewModel widgetViewModel)
				where TWidgetDefinition : class, IBaseWidgetDefinition
			{
				// Any definition other than FieldWidgetDefinition leaves the out value null and
				// returns false.
				widgetViewModel = null;

				if (widgetDefinition is FieldWidgetDefinition)
				{
					// The outer badge's dependencies are handed to each new field view model.
					widgetViewModel = new FieldBadgeFieldViewModel(_mainThreadDispatcher, _objectTypeDefinitionRepository, _imageProviders, _scriptEvaluatorFactory);
				}

				return widgetViewModel != null;
			}
		}

		private class FieldBadgeFieldViewModel : FieldViewModel
		{
			/// <summary>
			/// Only member changed from FieldViewModel; the constructor just forwards its
			/// dependencies.
			/// </summary>
			protected override string ValueFieldName => null;

			public FieldBadgeFieldViewModel(IMainThreadDispatcher mainThreadDispatcher, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders, IScriptEvaluatorFactory scriptEvaluatorFactory)
				: base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
			{
			}
		}
	}
}
