/*
 * Internal strategy that turns a nullable duration value into display text for a field.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration.Strategy
{
	internal interface IDurationFormattingStrategy
	{
		string GetFormattedDurationValue(double? valueToFormat, IFieldDefinition fieldDefinition);
	}
}
