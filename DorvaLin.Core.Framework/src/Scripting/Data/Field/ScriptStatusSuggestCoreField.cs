/*
 * Exposes to scripts the statuses suggested by a field's type definition. The constructor gathers
 * the statuses of the suggested types, removes duplicates by their database string value, and
 * wraps the result in the read-only "values" property.
 */
using System.Collections.Generic;
using System.Linq;

using VelreRa.Extensions;

using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Interop;

using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	public class ScriptStatusSuggestCoreField : ScriptBasicCoreField
	{
		public ScriptStatusSuggestCoreField(IScriptExecutionOptionsProvider scriptExecutionOptionsProvider, ICoreField coreField) : base(scriptExecutionOptionsProvider, coreField)
		{
			IFieldDefinition definition = coreField.Definition.TypeFieldDefinition;

			IEnumerable<SuggestedStatus> statuses = definition?.SuggestedTypes
				.SelectMany(suggestedType => suggestedType.Statuses)
				.DistinctBy(status => status.GetDatabaseValue<string>());

			// A null type field definition leaves statuses null, so an empty sequence keeps Values
			// non-null.
			IEnumerable<IPossibleValue> values = statuses ?? Enumerable.Empty<IPossibleValue>();

			Values = new ScriptSuggestedValues(values);
		}

		[ScriptObjectProperty("values")]
		public ScriptSuggestedValues Values { get; }
	}
}
