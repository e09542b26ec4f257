/*
 * Supplies the record summary's caption, description and progress from scriptable definition
 * values, and keeps the widget hidden while all three are empty. ApplyContext creates one
 * evaluator per value, each given a callback to the owner form's script context. Each evaluator's
 * ValueChanged event raises the matching property change and re-evaluates the visibility condition
 * registered in Initialize. Before ApplyContext and after OnUnload, the texts read as empty and
 * progress as null.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout
{
	public class RecordSummaryViewModel : WidgetViewModel<IRecordSummaryDefinition>
	{
		private readonly IScriptFactory _scriptFactory;
		private readonly IDeviceInfoProvider _deviceInfoProvider;

		private IConditionToken _visibilityConditionToken;
		private ScriptablePropertyEvaluator<string> _captionEvaluator;
		private ScriptablePropertyEvaluator<string> _descriptionEvaluator;
		private ScriptablePropertyEvaluator<int?> _progressEvaluator;

		public string Caption => _captionEvaluator?.Value ?? string.Empty;

		public string Description => _descriptionEvaluator?.Value ?? string.Empty;

		public int? Progress => GetNormalizedProgress ();

		public string FormattedProgress => GetFormattedProgress ();

		public RecordSummaryViewModel (IScriptFactory scriptFactory, IDeviceInfoProvider deviceInfoProvider)
		{
			_scriptFactory = scriptFactory;
			_deviceInfoProvider = deviceInfoProvider;
		}

		public override void Initialize ()
		{
			// The widget counts as visible while HasValue holds; the token is kept so that value
			// changes can request re-evaluation.
			_visibilityConditionToken = VisibilityAggregator.AddConditionFunc (HasValue);
		}

		private bool HasValue ()
		{
			return !string.IsNullOrEmpty (Caption) || !string.IsNullOrEmpty (Description) || Progress.HasValue;
		}

		public override Task ApplyContext (IContext context)
		{
			_captionEvaluator = ScriptablePropertyEvaluator<string>.Create (_scriptFactory, () => OwnerForm.ScriptContext, Definition.Caption);
			_captionEvaluator.ValueChanged += OnCaptionChanged;
			_descriptionEvaluator = ScriptablePropertyEvaluator<string>.Create (_scriptFactory, () => OwnerForm.ScriptContext, Definition.Description);
			_descriptionEvaluator.ValueChanged += OnDescriptionChanged;
			_progressEvaluator = ScriptablePropertyEvaluator<int>.CreateNullable<int> (_scriptFactory, () => OwnerForm.ScriptContext, Definition.Progress);
			_progressEvaluator.ValueChanged += OnProgressChanged;

			return base.ApplyContext (context);
		}

		private int? GetNormalizedProgress ()
		{
			var progress = _progressEvaluator?.Value;
			if (!progress.HasValue)
			{
				return null;
			}

			// Clamps to 0..100: a script result of 130 becomes 100, -5 becomes 0, and null stays
			// null so the renderer hides the ring instead of drawing it empty.
			return Math.Min (100, Math.Max (progress.Value, 0));
		}

		private string GetFormattedProgress ()
		{
			if (!Progress.HasValue)
			{
				return string.Empty;
			}

			// Uses the clamped value and the device format culture: 42 becomes 0.42, which P0
			// renders as a whole-number percentage such as 42%, with spacing and symbol placement
			// depending on the culture.
			return (Progress.Value / 100.0).ToString ("P0", _deviceInfoProvider.FormatCulture);
		}

		private void OnCaptionChanged (object sender, EventArgs e)
		{
			OnPropertyChanged (nameof (Caption));
			_visibilityConditionToken?.Reevaluate ();
		}

		private void OnDescriptionChanged (object sender, EventArgs e)
		{
			OnPropertyChanged (nameof (Description));
			_visibilityConditionToken?.Reevaluate ();
		}

		private void OnProgressChanged (object sender, EventArgs e)
		{
			// FormattedProgress is derived from Progress, so both changes are raised together.
			OnPropertyChanged (nameof (Progress));
			OnPropertyChanged (nameof (FormattedProgress));
			_visibilityConditionToken?.Reevaluate ();
		}

		public override void OnUnload ()
		{
			// Each evaluator is detached, unloaded and dropped, after which Caption and
			// Description read as empty and Progress as null.
			_visibilityConditionToken = null;
			if (_captionEvaluator != null)
			{
				_captionEvaluator.ValueChanged -= OnCaptionChanged;
				_captionEvaluator.OnUnload ();
				_captionEvaluator = null;
			}

			if (_descriptionEvaluator != null)
			{
				_descriptionEvaluator.ValueChanged -= OnDescriptionChanged;
				_descriptionEvaluator.OnUnload ();
				_descriptionEvaluator = null;
			}

			if (_progressEvaluator != null)
			{
				_progressEvaluator.ValueChanged -= OnProgressChanged;
				_progressEvaluator.OnUnload ();
				_progressEvaluator = null;
			}

			base.OnUnload ();
		}
	}
}
