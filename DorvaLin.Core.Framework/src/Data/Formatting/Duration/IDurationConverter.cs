/*
 * Converts between a field's stored duration number and a TimeSpan or a count of days, using the
 * field definition for each conversion; ConvertFieldValueTo24HTimeSpan takes no definition.
 */
using System;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration
{
    public interface IDurationConverter
    {
        TimeSpan DurationToTimeSpan(double duration, IFieldDefinition fieldDefinition);

        double DurationToDays(double duration, IFieldDefinition fieldDefinition);

        double TimeSpanToDuration(TimeSpan timeSpan, IFieldDefinition fieldDefinition);

        TimeSpan ConvertFieldValueTo24HTimeSpan(double duration);
    }
}
