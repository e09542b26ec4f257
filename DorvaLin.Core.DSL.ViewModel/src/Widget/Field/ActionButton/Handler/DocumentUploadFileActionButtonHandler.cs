/*
 * File-upload variant of the document button; it runs the archive-document command that the
 * business-card handler also uses. Its override passes the shared initialization parameters and
 * turns off navigation to the created record. Unlike the photo variant, it sets no pick mode, so
 * the command's own default applies.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler {
    public class DocumentUploadFileActionButtonHandler : DocumentActionButtonHandlerBase {
        protected override string IconId => "fieldaction_upload_file";
        protected override string CommandId => "smartdesign.document.new_archive_document";

        public DocumentUploadFileActionButtonHandler(IFeatureSet featureSet, ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory, ISpecialHierarchyProvider specialHierarchyProvider, IDataObjectRepository dataObjectRepository) : base(featureSet, commandDefinitionRepository, commandHandlerFactory, specialHierarchyProvider, dataObjectRepository) {
        }

        /// <summary>
        /// Built per click from the ancestor captured at button creation; null when there is no
        /// ancestor.
        /// </summary>
        protected override async Task<CommandParametersOverride<CommandParameters>> CreateCommandParametersOverrideAsync(ICoreDataObject ancestorCoreDataObject, ICoreLinkDefinition linkDefinitionFromAncestor) {
            IDataObjectInitializationParameters initializationParameters = await CreateInitializationParametersAsync(ancestorCoreDataObject, linkDefinitionFromAncestor);
            return new CommandParametersOverride<CommandParameters>(parameters => {
                // Only NewCommandParameters and its subclasses are changed; other parameter types
                // pass through as they are.
                if (!(parameters is NewCommandParameters newCommandParameters)) {
                    return;
                }

                newCommandParameters.NavigateToRecordAfterCreation = false;
                newCommandParameters.InitializationParameters = initializationParameters;
            });
        }
    }
}
