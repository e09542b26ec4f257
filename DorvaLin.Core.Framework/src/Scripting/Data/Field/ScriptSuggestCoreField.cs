/*
 * Wraps a suggestion-list field for scripts on top of the basic field, adding a values object
 * built once from the definition's possible values. A value counts as present when the stored
 * suggested value reports HasValue, and that value is read anew on each check.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Interop.Iteration;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	public class ScriptSuggestCoreField : ScriptBasicCoreField
	{
		public ScriptSuggestCoreField(IScriptExecutionOptionsProvider scriptExecutionOptionsProvider, ICoreField coreField)
			: base(scriptExecutionOptionsProvider, coreField)
		{
			Values = new ScriptSuggestedValues(coreField.Definition.PossibleValues);
		}

		[ScriptObjectProperty("values")]
		public ScriptSuggestedValues Values { get; }

		public override bool ValuePresent => SuggestedValue.HasValue;

		private ISuggestedValue SuggestedValue => CoreField.GetValue<ISuggestedValue>();
	}
}
