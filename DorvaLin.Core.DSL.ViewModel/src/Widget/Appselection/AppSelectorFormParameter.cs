/*
 * Passes to a form, as a form parameter, the app network group it should show, stored as given.
 */
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Appselection
{
    public class AppSelectorFormParameter : IFormParameter
    {
        public IGroupAppNetworkItem Group { get; }

        public AppSelectorFormParameter(IGroupAppNetworkItem group)
        {
            Group = group;
        }
    }
}
