/*
 * Parameters for opening display mode, with one navigation intent id bound from the
 * "navigationIntentId" command parameter.
 */
using DorvaLin.Core.Framework.Command.Parameter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public class OpenDisplayModeCommandParameters : CommandParameters
    {
        #region Properties

        [CommandParameter(Name = "navigationIntentId")]
        public string NavigationIntentId { get; set; }

        #endregion

        #region Constructors & Factories
        #endregion
        
        #region Methods
        #endregion
    }
}
