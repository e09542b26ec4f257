/*
 * Chooses between two Android views for one read-only, default-style document action view model.
 */
using System;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Document
{
    /// <summary>
    /// Picks the view for DocumentActionGroupViewModel at runtime, because one view model has two
    /// layouts.
    /// </summary>
    [WidgetViewTypeSelector(typeof(DocumentActionGroupViewModel), FormState.Read, FormStyle.Default)]
    public class DocumentActionsViewSelector : IWidgetViewTypeSelector
    {
        public Type SelectViewType(WidgetViewModel widgetViewModel)
        {
            var viewModel = widgetViewModel as DocumentActionGroupViewModel;
            if (viewModel == null)
            {
                return null;
            }
            // IsGroup picks the view with icon, title and description, and otherwise the plain
            // actions view. Any other view model type yields null, so no view type is chosen for
            // it.
            return viewModel.IsGroup ? typeof(DocumentActionGroupView) : typeof(DocumentActionsView);
        }
    }
}
