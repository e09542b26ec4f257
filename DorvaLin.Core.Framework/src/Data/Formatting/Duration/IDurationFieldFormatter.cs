/*
 * Formats a nullable duration value of a field as text, optionally showing days only.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration
{
    public interface IDurationFieldFormatter
    {
        string Format(double? value, IFieldDefinition fieldDefinition, bool daysOnly=false);
    }
}
