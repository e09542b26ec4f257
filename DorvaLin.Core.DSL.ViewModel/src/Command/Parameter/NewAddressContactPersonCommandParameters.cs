/*
 * Parameters of a new address contact person command, holding a company data object and
 * initialization parameters. Neither property carries a CommandParameter name.
 */
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public class NewAddressContactPersonCommandParameters : CommandParameters
    {
        #region Properties
        
        public ICoreDataObject CompanyCoreDataObject { get; set; }

        public IDataObjectInitializationParameters InitializationParameters { get; set; }

        #endregion
        
        #region Constructors & Factories
        #endregion
        
        #region Methods
        #endregion
    }
}
