using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors
{
    /// <summary>
    /// Creates selector popup builders.
    /// </summary>
    public interface ISelectorPopupBuilderFactory
    {
        /// <summary>
        /// Erstellt einen Popupbuilder, bei dem ein Ausgewähltes Item hergegeben wird.
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <returns></returns>
        ISelectorPopupBuilder<TItem> CreateSingleSelect<TItem>();

        /// <summary>
        /// Erstellt einen Popupbuilder, bei dem die Ausgewählte Collection hergegeben wird.
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <returns></returns>
        ISelectorPopupBuilder<TItem, IReadOnlyCollection<TItem>> CreateMultiSelect<TItem>();
    }

    /// <summary>
    /// Optional settings for one entry in a selector popup.
    /// </summary>
    public interface ISelectorPopupBuilderItemConfigurator
    {
        /// <summary>
        /// Each setter returns the configurator so calls can be chained.
        /// </summary>
        ISelectorPopupBuilderItemConfigurator SetIcon(ICrossImage icon);

        ISelectorPopupBuilderItemConfigurator SetDescription(string description);

        ISelectorPopupBuilderItemConfigurator SetLeftDecoration(RendererFactory rendererFactory);

        ISelectorPopupBuilderItemConfigurator SetRightDecorationIcon(ICrossImage icon);
    }
}
