/*
 * Internal, disposable view state for a form that also returns a separate view state for each
 * widget view model passed in.
 */
using System;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Form
{
	interface IFormViewState : IViewState, IDisposable
	{
		IViewState GetWidgetViewState(IWidgetViewModel widgetViewModel);
	}
}
