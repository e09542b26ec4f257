/*
 * A placeholder row for a parent type that has no linked parent yet, so it passes a null parent
 * and a null remove command to the base. Its icon comes from the object type's icon name. Its
 * caption formats ParentsWidgetAddNewParent with the type's singular display name. That name comes
 * from the definition repository, or from a fixed three-entry table when no definition is found.
 * The row is never deletable, and it is mandatory only when the creator says so.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.Framework.Common.Imaging;
using ObjectTypeName = LorleRix.DomainEntity.ObjectTypeName;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
	public class EmptyParentsListItemViewModel : ParentsListItemViewModelBase
	{
		/// <summary>
		/// Fallback singular names, keyed by the raw type-name string; only these three types have
		/// an entry.
		/// </summary>
		private static readonly IDictionary<string, string> _singularObjectTypeName = new Dictionary<string, string>
		{
			{ "ADDRESS", Strings.SingularAddress },
			{ "PROJECT", Strings.SingularProject },
			{ "TASK", Strings.SingularJob }
		};

		private readonly ObjectType _objectType;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		public EmptyParentsListItemViewModel(ObjectType objectType, IIconNameRepository iconNameRepository, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, bool isMandatory = false)
		:base(null, null)
		{
			_objectType = objectType;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			IsMandatory = isMandatory;
			// ObjectTypeName reads _objectType, so _objectType must be assigned above this line or
			// the icon lookup would hit a null reference.
			Icon = new CrossImage(iconNameRepository.GetIconNameForObjectTypeName(ObjectTypeName));
		}

		public override string Caption
		{
			get {
				try
				{
					return string.Format(Strings.ParentsWidgetAddNewParent, _objectTypeDefinitionRepository.ResolveByObjectTypeName(ObjectTypeName).DisplayNameSingular);
				}
				catch (DefinitionNotFoundException)
				{
					// Used only when the repository has no definition for the type; the caption
					// then uses the fixed table instead.
					return string.Format(Strings.ParentsWidgetAddNewParent, SingularObjectTypeName(_objectType.Name));
				}
			}
		}

		private static string SingularObjectTypeName(ObjectTypeName objectTypeName)
		{
			// Unknown names give an empty string; for a "CONTACT" type the caption is
			// ParentsWidgetAddNewParent formatted with "".
			return _singularObjectTypeName.ContainsKey((string)objectTypeName) ? _singularObjectTypeName[(string)objectTypeName] : "";
		}

		public override ObjectTypeName ObjectTypeName => _objectType.Name;

		public override bool IsMandatory { get; }
		public override bool IsDeletable => false;
	}
}
