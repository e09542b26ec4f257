/*
 * Parameters of a navigate command: a navigation intent id and a navigation intent string, each
 * bound from its own named command parameter.
 */
using DorvaLin.Core.Framework.Command.Parameter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public class NavigateCommandParameters : CommandParameters
    {
        #region Properties
        
        [CommandParameter(Name = "navigationIntentId")]
        public string NavigationIntentId { get; set; }

        [CommandParameter(Name = "navigationIntent")]
        public string NavigationIntent { get; set; }

        #endregion
        
        #region Constructors & Factories
        #endregion
        
        #region Methods
        #endregion
    }
}
