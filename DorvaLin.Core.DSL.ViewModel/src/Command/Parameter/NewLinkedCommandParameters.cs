/*
 * Parameters for creating a linked new record, each bound by its CommandParameter name. They hold
 * the type to create, navigation after creation, the link attribute with source and target roles,
 * and the id of the new command as a string.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Command.Parameter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public class NewLinkedCommandParameters : CommandParameters
    {
        #region Properties
        
        [CommandParameter(Name = "typeToCreate")]
        public ObjectType ObjectTypeToCreate { get; set; }

        [CommandParameter(Name = "navigateToRecordAfterCreation")]
        public bool NavigateToRecordAfterCreation { get; set; }

        [CommandParameter(Name = "linkAttribute")]
        public string LinkAttribute { get; set; }

        [CommandParameter(Name = "sourceRole")]
        public string SourceRole { get; set; }

        [CommandParameter(Name = "targetRole")]
        public string TargetRole { get; set; }

        [CommandParameter(Name = "newCommand")]
        public string NewCommandId { get; set; }

        #endregion
        
        #region Constructors & Factories
        #endregion
        
        #region Methods
        #endregion
    }
}
