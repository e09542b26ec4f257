/*
 * Base view model for summary badges: it exposes badge text and a background color and raises
 * Changed when either shown value changes after setup. ApplyContext runs the base context step,
 * builds a nullable color evaluator from the definition's Color property against the owning form's
 * script context, subscribes to its changes and evaluates it once. Every evaluation goes through
 * UpdateFromScriptAsync, which brackets the work with the form's progress tracker and applies the
 * result on the main thread. OnUnload releases the evaluator before the base unload.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Summary;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges
{
	public abstract class BadgeViewModelBase<TBadgeDefinition> : WidgetViewModel<TBadgeDefinition>, IBadgeViewModel
		where TBadgeDefinition : IAbstractBadgeDefinition
	{
		protected readonly IScriptEvaluatorFactory ScriptEvaluatorFactory;
		protected readonly IMainThreadDispatcher MainThreadDispatcher;

		private IValueEvaluator<Color?> _backgroundColorEvaluator;

		private string _text;
		private Color _backgroundColor;

		public string Text
		{
			// The getter never returns null; a null backing value reads as an empty string.
			get => _text ?? string.Empty;
			protected set
			{
				_text = value;
				OnPropertyChanged();
			}
		}

		public Color BackgroundColor
		{
			get => _backgroundColor;
			private set
			{
				_backgroundColor = value;
				OnPropertyChanged();
			}
		}

		public event EventHandler Changed;

		protected BadgeViewModelBase(IScriptEvaluatorFactory scriptEvaluatorFactory, IMainThreadDispatcher mainThreadDispatcher)
		{
			ScriptEvaluatorFactory = scriptEvaluatorFactory;
			MainThreadDispatcher = mainThreadDispatcher;
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);

			// The lambda reads OwnerForm's script context each time it is asked for, not once
			// here; a null form or null definition passes null along.
			_backgroundColorEvaluator = ScriptEvaluatorFactory.CreateNullableForScriptableProperty<ColorProperty, Color>(
				new ScriptContextProvider(() => OwnerForm?.ScriptContext),
				Definition?.Color
			);

			_backgroundColorEvaluator.ValueChanged += OnBackgroundColorChanged;

			await UpdateColorsAsync(true);
		}

		private void OnBackgroundColorChanged(IValueEvaluator valueEvaluator)
		{
			UpdateColorsAsync(false)
				.Forget();
		}

		private async Task UpdateColorsAsync(bool initialUpdate)
		{
			// A null script result falls back to a color with all four components 255.
			await UpdateFromScriptAsync(_backgroundColorEvaluator, initialUpdate, color => BackgroundColor = color ?? new Color(255, 255, 255, 255));
		}

		protected async Task UpdateFromScriptAsync<T>(IValueEvaluator<T> evaluator, bool initialUpdate, Action<T> updateAction)
		{
			OwnerForm?.ProgressTracker.Start();

			try
			{
				var getValueTask = evaluator.GetValueAsync(default);

				// Checked before awaiting, since the task is always complete afterwards. Example:
				// initialUpdate true with an already finished task gives false, so no Changed; a
				// pending task, or any later update, gives true.
				bool raiseChange = !initialUpdate || !getValueTask.IsCompleted;
				T value = await getValueTask;

				// The setter raises property notifications, so the assignment and Changed both run
				// on the main thread.
				MainThreadDispatcher.Invoke(() =>
				{
					updateAction(value);

					if (raiseChange)
					{
						RaiseChangedEvent();
					}
				});
			}
			finally
			{
				// Balances the Start above even when evaluation throws.
				OwnerForm?.ProgressTracker.Finish();
			}
		}

		protected void RaiseChangedEvent()
		{
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public override void OnUnload()
		{
			// The null check turns a repeated unload, or one without ApplyContext, into a no-op
			// for the evaluator.
			if (_backgroundColorEvaluator != null)
			{
				_backgroundColorEvaluator.OnUnload();
				_backgroundColorEvaluator = null;
			}

			base.OnUnload();
		}
	}
}
