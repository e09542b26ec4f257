/*
 * Forwards each layout and navigation hook to a collection of registered layout modifiers held by
 * the registry base class. Because the class implements ILayoutModifier itself, callers can drive
 * the whole set as if it were one modifier. The void hooks call every item in the order Items
 * yields them. Caption resolution instead asks the items one by one and stops at the first answer.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Common.Pluggable.Registry;
using DorvaLin.Core.Framework.Layout.History;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.Framework.Layout
{
    public class LayoutModifierService : AppConstructCollectionRegistryBase<ILayoutModifier, LayoutModifierAttribute>, ILayoutModifierService, ILayoutModifier
    {

      /// <summary>
      /// Keeps no state of its own; the resolver and factory go straight to the registry base.
      /// </summary>
      public LayoutModifierService(IAppConstructTypeResolver appConstructTypeResolver, IAppConstructFactory appConstructFactory)
        : base(appConstructTypeResolver, appConstructFactory) { }

      public void OnDisplayClassChange(IManipulableWindow window, LayoutInfo layoutInfo, DisplayClass previousDisplayClass)
        {
            // Modifiers run one after another, so a later one sees any changes an earlier one made
            // to the window or layoutInfo. An exception from one modifier stops the loop, and the
            // ones after it are not called.
            foreach (var layoutModifier in Items)
            {
                layoutModifier.OnDisplayClassChange(window, layoutInfo, previousDisplayClass);
            }
        }

        public void OnBeforeNavigateInTab(ITab tab, NavigationRequest navigationRequest, LayoutInfo layoutInfo)
        {
            foreach (var layoutModifier in Items)
            {
                layoutModifier.OnBeforeNavigateInTab(tab, navigationRequest, layoutInfo);
            }
        }

        public void OnAfterNavigateInTab(ITab tab, IFrame targetFrame, NavigationRequest navigationRequest, LayoutInfo layoutInfo)
        {
            foreach (var layoutModifier in Items)
            {
                layoutModifier.OnAfterNavigateInTab(tab, targetFrame, navigationRequest, layoutInfo);
            }
        }

        public void OnAfterNavigateBack(IManipulableTab tab, LayoutInfo layoutInfo)
        {
            foreach (var layoutModifier in Items)
            {
                layoutModifier.OnAfterNavigateBack(tab, layoutInfo);
            }
        }

        public void OnAfterNavigateInFrame(IFrame frame, NavigationRequest navigationRequest, LayoutInfo layoutInfo)
        {
            foreach (var layoutModifier in Items)
            {
                layoutModifier.OnAfterNavigateInFrame(frame, navigationRequest, layoutInfo);
            }
        }

        public void OnCreateNewFormContainer(ILayoutableFrame frame, ILayoutableFormContainer formContainer)
        {
            foreach (var layoutModifier in Items)
            {
                layoutModifier.OnCreateNewFormContainer(frame, formContainer);
            }
        }

        public void OnLayoutFrame(ILayoutableFrame frame, LayoutInfo layoutInfo)
        {
            foreach (var layoutModifier in Items)
            {
                layoutModifier.OnLayoutFrame(frame, layoutInfo);
            }
        }

        /// <summary>
        /// The first non-null caption wins. With items A, B and C, where A returns null and B
        /// returns a caption, B's caption is returned and C is never asked.
        /// </summary>
        public TabCaption ResolveTabCaption(ITab tab, IHistoryStack tabHistory)
        {
            foreach (var layoutModifier in Items)
            {
                var tabCaption = layoutModifier.ResolveTabCaption(tab, tabHistory);

                if (tabCaption != null)
                {
                    return tabCaption;
                }
            }

            // Reached when Items is empty or every modifier returned null.
            return null;
        }

    }
}
