/*
 * Immutable description of a parent reached through a field on the source object rather than
 * through a link, pairing the parent object type with the name of the field that refers to it.
 */
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Hierarchy.Definition
{
#pragma warning disable 618
	internal class CoreHierarchicalFieldBasedParentDefinition : ICoreHierarchicalFieldBasedParentDefinition
	{
		public ObjectType ObjectType { get; }

		/// <summary>
		/// Always false because fields are always ignorable on the server
		/// </summary>
		public bool Mandatory => false;

		public FieldName FieldName { get; }

		public CoreHierarchicalFieldBasedParentDefinition(ObjectType objectType, FieldName fieldName)
		{
			this.ObjectType = objectType;
			FieldName = fieldName;
		}
	}
}
