using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.Framework.Widget {
    public delegate void VisibilityChangedEventHandler(object sender, VisibilityChangedArgs args);

    /// <summary>
    /// Base contract for widget view models; the async loading members can hold back the form until
    /// their tasks complete.
    /// </summary>
    public interface IWidgetViewModel : IViewModelWithVisibility {

        string Name { get; }

        IBaseWidgetDefinition Definition { get; }


        event VisibilityChangedEventHandler VisibilityChanged;

        /// <summary>
        /// Readonly and Disabled are two separate flags that apply at the same time.
        /// </summary>
        bool Readonly { get; }

        bool Disabled { get; }

        string AccessibilityId { get; }

        BlockStyle BlockStyle { get; }

        /// <summary>
        /// Runs set-up that is not context based; contexts arrive later through LoadInitialAsync
        /// and ApplyContext.
        /// </summary>
        void Initialize();


        /// <summary>
        ///     Setup the initial context.
        ///     
        ///     <para>
        ///  If there is pending work to be done, implementors can choose to return
        ///  unfinished tasks in which case the form is blocked.
        /// </para>
        /// </summary>
        Task LoadInitialAsync(IContext context);

        /// <summary>
        ///     Setup the context changes.
        ///     
        ///     <para>
        ///  If an implementing widget needs to trigger async changes and decides
        ///  to return unfinished tasks, the form view model will block other incoming
        ///  contexts until the widgets return.
        ///  </para>
        /// </summary>
        Task ApplyContext(IContext context);
        

        /// <summary>
        /// @Obsolete: Use ApplyContext() instead.
        /// Reloads the widget with the current context again manually.
        /// </summary>
        Task ReloadAsync();
    }
}
