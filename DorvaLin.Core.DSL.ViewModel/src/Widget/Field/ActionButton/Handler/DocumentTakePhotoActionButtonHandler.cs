/*
 * Camera variant of the document button; it runs the internal new-photo command. Its override sets
 * camera pick mode, the shared initialization parameters and no navigation to the new record on
 * NewPhotoCommandParameters.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler {
    public class DocumentTakePhotoActionButtonHandler : DocumentActionButtonHandlerBase {
        protected override string IconId => "fieldaction_take_photo";
        protected override string CommandId => "dorvalin.internal.new_photo";

        public DocumentTakePhotoActionButtonHandler(IFeatureSet featureSet, ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory, ISpecialHierarchyProvider specialHierarchyProvider, IDataObjectRepository dataObjectRepository) : base(featureSet, commandDefinitionRepository, commandHandlerFactory, specialHierarchyProvider, dataObjectRepository) {
        }

        /// <summary>
        /// The initialization parameters are awaited here once per click, so the returned
        /// synchronous override only copies a ready value.
        /// </summary>
        protected override async Task<CommandParametersOverride<CommandParameters>> CreateCommandParametersOverrideAsync(ICoreDataObject ancestorCoreDataObject, ICoreLinkDefinition linkDefinitionFromAncestor) {
            IDataObjectInitializationParameters initializationParameters = await CreateInitializationParametersAsync(ancestorCoreDataObject, linkDefinitionFromAncestor);
            return new CommandParametersOverride<CommandParameters>(parameters => {
                // Parameters of any other type are left untouched, making the override a no-op for
                // a command with a different parameter class.
                if (!(parameters is NewPhotoCommandParameters newPhotoCommandParameters)) {
                    return;
                }

                newPhotoCommandParameters.FilePickMode = FilePickMode.PhotoFromCamera;
                newPhotoCommandParameters.InitializationParameters = initializationParameters;
                newPhotoCommandParameters.NavigateToRecordAfterCreation = false;
            });
        }
    }
}
