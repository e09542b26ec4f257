/*
 * Adds layout to a container through an ILayouter supplied by each subclass. Being assigned as
 * root marks the layout as root for the owning form; being attached to a scrolling-capable parent
 * enables the layouter's conditional scroller and links NeedsScroller with Layouter.NeedsScroller
 * through a property chain. Child visibility changes also go to the layouter, and unload disposes
 * the chain and unloads the layouter before the base. SimpleLayoutableContainerViewModel gets its
 * layouter once from a factory.
 */
using System;
using System.Linq.Expressions;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget.Container.Layouter;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.Framework.Widget.Container
{
	public abstract class LayoutableContainerViewModel<TDefinitionType> : ContainerViewModel<TDefinitionType>, ILayoutableContainerViewModel
		where TDefinitionType : IBaseWidgetDefinition
	{
		private IDisposable _needsRootScrollerPropertyChain;

		private bool _needsScroller;

		protected LayoutableContainerViewModel() : base()
		{

		}

		public bool NeedsScroller
		{
			get
			{
				return _needsScroller;
			}
			set
			{
				// Equal values return early, so no PropertyChanged is raised.
				if (_needsScroller == value) return;

				_needsScroller = value;
				OnPropertyChanged(nameof(NeedsScroller));
			}
		}

		public void OnAssignedAsRoot()
		{
			Layouter.MarkAsRootLayout(OwnerForm);
		}

		public void OnAttachedToScrollingCapableParent()
		{
			Layouter.EnableConditionalScroller();
			// Kept in a field so OnUnload can dispose the chain.
			_needsRootScrollerPropertyChain = PropertyChain.Create(PropertyChainDirection.RightToLeft, PropertyChainInitialUpdate.RightToLeft, (Expression<Func<bool>>)(() => NeedsScroller == Layouter.NeedsScroller));
		}

		protected override void OnChildVisibilityChanged(object sender, VisibilityChangedArgs args)
		{
			base.OnChildVisibilityChanged(sender, args);

			Layouter.OnChildVisibilityChanged();
		}

		public override void OnUnload()
		{
			// The chain exists only after OnAttachedToScrollingCapableParent, hence the null
			// check.
			_needsRootScrollerPropertyChain?.Dispose();
			Layouter.OnUnload();

			base.OnUnload();
		}

		public abstract ILayouter Layouter { get; }
	}

	public class SimpleLayoutableContainerViewModel : LayoutableContainerViewModel<IContainerDefinition>
	{
		public SimpleLayoutableContainerViewModel(LayouterFactory layouterFactory) : base()
		{
			Layouter = layouterFactory();
		}

		public override ILayouter Layouter { get; }
	}
}
