/*
 * Container view model for the search screen. It delegates measuring and placing to a
 * PicassoSearchLayouter built from the injected style provider. On initialize it makes the owner
 * form fill the screen and mirrors the layouter's BackgroundColor onto the form. On unload it
 * drops that link.
 */
using System;
using DorvaLin.Core.DSL.Model.Widget.Definition.PicassoSearch;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.WebApp.Styling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.PicassoSearch
{
    public class PicassoSearchLayoutViewModel : LayoutableContainerViewModel<IPicassoSearchLayoutDefinition>
    {
        private IDisposable _backgroundColorListener;

        private readonly PicassoSearchLayouter _layouter;
        
        public override Framework.Widget.Container.Layouter.ILayouter Layouter => _layouter;
        
        public PicassoSearchLayoutViewModel(IWebAppStyleProvider webAppStyleProvider)
        {
            _layouter = new PicassoSearchLayouter(webAppStyleProvider);
        }

        public override void Initialize()
        {
            // Base initialization runs first so that OwnerForm is available before it is styled
            // here.
            base.Initialize();

            OwnerForm.Style = FormStyle.FillScreen;
            // The listener keeps the form colour in step with the layouter. The layouter changes
            // its colour when the column count switches between one and several columns.
            _backgroundColorListener = PropertyListener.Create(_layouter, layouter => layouter.BackgroundColor, OnBackgroundColorChanged);
        }

        private void OnBackgroundColorChanged()
        {
            // The listener may fire while the view model has no owner form. In that case the
            // colour is not copied.
            if (OwnerForm != null)
                OwnerForm.BackgroundColor = _layouter.BackgroundColor;
        }

        public override void OnUnload()
        {
            // The listener is disposed before base unload so that no colour change reaches the
            // form during or after teardown.
            _backgroundColorListener?.Dispose();
            base.OnUnload();
        }
    }
}
