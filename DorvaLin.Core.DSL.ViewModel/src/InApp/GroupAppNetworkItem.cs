/*
 * Holds what all app-network groups share: display data with defaults, an optional parent, and a
 * child list that grows only through Add. Subclasses decide whether the group is the root and what
 * navigation selecting it creates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
	internal abstract class GroupAppNetworkItem : IGroupAppNetworkItem
	{
		private readonly List<IAppNetworkItem> _children = new List<IAppNetworkItem>();
		protected readonly INavigationDecisionService NavigationDecisionService;

		public abstract bool IsRootGroup { get; }
		public abstract Task<NavigationRequest> CreateNavigationRequestAsync(IFormViewModel sourceForm);

		public AppNetworkItemType Type => Reference.Type;
		public string GroupId { get; }
		public string Title { get; }
		public ICrossImage Icon { get; }
		public Color Color { get; }
		public IGroupAppNetworkItem ParentGroup { get; }
		public IReadOnlyList<IAppNetworkItem> Children => _children;
		public AppNetworkItemReference Reference { get; }

		protected GroupAppNetworkItem([NotNull] INavigationDecisionService navigationDecisionService, [CanBeNull] IGroupAppNetworkItem parentGroup, string groupId, string title, Color? color, ICrossImage icon)
		{
			NavigationDecisionService = navigationDecisionService;
			ParentGroup = parentGroup;
			GroupId = groupId;
			// A missing title or color falls back to an empty string or the app selector color, so
			// consumers never get null for either.
			Title = title ?? string.Empty;
			Color = color ?? Colors.InAppSelector;
			Icon = icon;

			// Unlike app items, a group's reference is built from its own id alone, without the
			// parent group's id.
			Reference = AppNetworkItemReference.CreateFromGroupId(groupId);
		}

		public void Add(IAppNetworkItem item)
		{
			_children.Add(item);
		}
	}
}
