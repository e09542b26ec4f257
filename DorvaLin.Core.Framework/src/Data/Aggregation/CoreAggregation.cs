using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.QueryFilter;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.Framework.Data.Aggregation
{
	/// <summary>
	/// All resolve... methods must under no circumstances require permissions (e.g. SelectionEditorRight),
	/// because this is used for evaluating aggregation expressions, which need to be evaluatable without permissions,
	/// e.g. in summaries or aggregated expressions.
	/// </summary>
	[Flags]
	public enum CoreGroupedAggregationListingOptions
	{
		/// <summary>
		/// No options set.
		/// </summary>
		None = 0,

		/// <summary>
		/// Returns all possible suggestion values as ungrouped values,
		/// regardless of whether they are actually part of the available objects.
		/// </summary>
		ReturnAllSuggestionsAsGroups = 1 << 0,

		/// <summary>
		/// Resolves a multi select group into a list of all possible combinations.
		/// </summary>
		ResolveMultiSelectionGroups = 1 << 1,

		/// <summary>
		/// Ignores groups with null values.
		/// </summary>
		IgnoreGroupsWithNullValues = 1 << 2,

		/// <summary>
		/// Ignores groups with zero values.
		/// </summary>
		IgnoreGroupsWithZeroValues = 1 << 3
	}

	/// <summary>
	/// One result of an aggregation, readable as a typed value or formatted text.
	/// </summary>
	public interface ICoreAggregatedValue
	{
		internal IFieldDefinition FieldDefinition { get; }

		T GetValue<T>();

		string FormatValue(CoreAggregatedValueFormatOptions formatOptions = null);
	}

	/// <summary>
	/// Result for one group: the grouping value plus its aggregated value.
	/// </summary>
	public interface ICoreGroupedAggregatedValue : ICoreAggregatedValue
	{
		internal IFieldDefinition GroupFieldDefinition { get; }

		T GetGroupValue<T>();

		string FormatGroupValue();

		/// <summary>
		/// Null when the group value has no color.
		/// </summary>
		Color? GroupColor { get; }

		/// <summary>
		/// Builds a filter that selects just the objects of this group.
		/// </summary>
		IQueryFilter CreateGroupQueryFilter(IQueryFilterFactory queryFilterFactory, ObjectType objectType);

	}

	/// <summary>
	/// An aggregation function over one value field.
	/// </summary>
	public interface ICoreAggregation
	{
		AggregationFunction Function { get; }

		IFieldDefinition ValueFieldDefinition { get; }

		/// <summary>
		/// Formats a value by the value field's definition; null options mean default formatting.
		/// </summary>
		string FormatValue(object value, CoreAggregatedValueFormatOptions formatOptions = null);
	}

	public interface ICoreGroupedAggregation : ICoreAggregation
	{
		/// <summary>
		/// The options are flags and can be combined, for example ignoring null groups and zero
		/// groups together.
		/// </summary>
		IReadOnlyList<ICoreGroupedAggregatedValue> GetGroups(
			CoreGroupedAggregationListingOptions options = CoreGroupedAggregationListingOptions.None);
	}

	/// <summary>
	/// Aggregation over all objects without grouping, giving one value.
	/// </summary>
	public interface ICoreUngroupedAggregation : ICoreAggregation
	{
		ICoreAggregatedValue Value { get; }

	}
}
