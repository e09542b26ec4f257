/*
 * Describes one selectable link role: caption and attribute name are read live from the wrapped
 * attributed link definition on each access, while the editable flag is fixed at construction.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles
{
	public class LinkListTargetRole : BaseViewModel
	{
		public ICoreAttributedLinkDefinition LinkDefinition { get; }

		public string AttributeName => LinkDefinition.Attribute;

		public string Caption => LinkDefinition.DisplayName;

		public bool Editable { get; }
		
		public LinkListTargetRole(ICoreAttributedLinkDefinition linkDefinition, bool editable)
		{
			LinkDefinition = linkDefinition;
			Editable = editable;
		}
	}
}
