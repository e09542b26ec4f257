/*
 * A command result in the Success state that also carries the data object the new command created.
 */
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Result
{
    public class NewCommandResult : CommandResult
    {
        #region Properties

        public ICoreDataObject CoreDataObject { get; }

        #endregion

        #region Constructors & Factories
        
        /// <summary>
        /// The constructor is private, so this factory is the only way to build one, and the result
        /// is always in the Success state.
        /// </summary>
        public static NewCommandResult CreateSuccess(ICoreDataObject coreDataObject)
        {
            return new NewCommandResult(coreDataObject);
        }
        
        private NewCommandResult(ICoreDataObject coreDataObject) : base(CommandResultState.Success)
        {
            CoreDataObject = coreDataObject;
        }
        
        #endregion
        
        #region Methods
            
        #endregion
    }
}
