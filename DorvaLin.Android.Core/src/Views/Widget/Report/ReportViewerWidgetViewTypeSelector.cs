/*
 * Chooses the view type for a report view model: a model whose Type is Json gets
 * JsonReportViewerView. Any other case, including a null or non-report model, gets
 * ReportViewerView.
 */
namespace DorvaLin.Android.Core.Views.Widget.Report;

using System;
using DorvaLin.Core.DSL.ViewModel.Widget.Report;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Form;

[WidgetViewTypeSelector(typeof(ReportViewerViewModel))]
public class ReportViewerWidgetViewTypeSelector : IWidgetViewTypeSelector
{
    public Type SelectViewType(WidgetViewModel widgetViewModel)
    {
        var viewModel = widgetViewModel as ReportViewerViewModel;
        if (viewModel?.Type == ReportType.Json)
        {
            return typeof(JsonReportViewerView);
        }

        return typeof(ReportViewerView);
    }
}
