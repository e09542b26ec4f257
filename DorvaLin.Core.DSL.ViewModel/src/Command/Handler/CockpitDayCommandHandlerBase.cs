/*
 * Base for command handlers whose commands can run only while at least one cockpit section is
 * active in the injected settings.
 */
using System.Linq;

using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    public abstract class CockpitDayCommandHandlerBase : CommandHandler
    {
        private readonly ISettings _settings;

        public CockpitDayCommandHandlerBase(ISettings settings)
        {
            _settings = settings;
        }

        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // With an empty visibility map, Any returns false, so the command is disabled; the
            // form and widget arguments are not used.
            return _settings.CockpitSectionsVisibility.Value.Any(pair => pair.Value.IsActive);
        }
    }
}
