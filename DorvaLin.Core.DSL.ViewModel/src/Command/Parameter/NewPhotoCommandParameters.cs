/*
 * Parameters of a new photo command, none bound by a CommandParameter name: the file pick mode,
 * initialization parameters, and a navigate-after-creation flag.
 */
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data.Initializer;


namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public class NewPhotoCommandParameters : CommandParameters
    {
        #region Properties
        
        public FilePickMode FilePickMode { get; set; }

        public IDataObjectInitializationParameters InitializationParameters { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays distinct from an explicit false.
        /// </summary>
        public bool? NavigateToRecordAfterCreation { get; set; }

        #endregion
        
        #region Constructors & Factories
        #endregion
        
        #region Methods
        #endregion
    }
}
