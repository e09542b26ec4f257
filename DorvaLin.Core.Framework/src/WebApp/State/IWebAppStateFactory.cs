/*
 * Creates the state of a web widget. It takes the widget definition, the owning form, two
 * condition aggregators for the read-only and enabled conditions, and the web app context.
 */
using DorvaLin.Core.Framework.WebApp.Context;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.WebApp.State {
    public interface IWebAppStateFactory {
        IWebAppState CreateWebWidgetState(
            IWebWidgetDefinition webWidgetDefinition,
            IFormViewModel ownerForm,
            IConditionAggregator readonlyAggregator,
            IConditionAggregator enabledAggregator,
            IWebAppContext webAppContext);
    }
}
