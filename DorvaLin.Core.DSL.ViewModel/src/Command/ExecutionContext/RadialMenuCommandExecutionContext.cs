/*
 * Command context for commands fired from a radial menu: form and widget are kept for callers such
 * as ExecuteWithProgressAsync, while source object lookup is delegated entirely to the menu's data
 * source.
 */
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext
{
    public class RadialMenuCommandExecutionContext : ICommandExecutionContext
    {
        private readonly IRadialMenuDataSource _radialMenuDataSource;

        public IFormViewModel SourceForm { get; }
        public WidgetViewModel SourceWidget { get; }

        public RadialMenuCommandExecutionContext(IFormViewModel sourceForm, WidgetViewModel sourceWidget, IRadialMenuDataSource radialMenuDataSource)
        {
            _radialMenuDataSource = radialMenuDataSource;
            SourceForm = sourceForm;
            SourceWidget = sourceWidget;
        }

        public bool TryGetSourceObject<TSourceObject>(out TSourceObject sourceObject) where TSourceObject : class
        {
            // Form and widget play no part in lookup; the data source given to the constructor
            // must not be null.
            return _radialMenuDataSource.TryGet(out sourceObject);
        }
    }


}
