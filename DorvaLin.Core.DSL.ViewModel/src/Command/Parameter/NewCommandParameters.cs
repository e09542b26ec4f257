/*
 * Parameters for creating a new record. The type to create, whether to navigate to it afterwards,
 * and the script collections for the can-execute check and initialization are bound by
 * CommandParameter name.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data.Initializer;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public class NewCommandParameters : CommandParameters
    {
        #region Properties
        
        [CommandParameter(Name = "typeToCreate")]
        public ObjectType ObjectTypeToCreate { get; set; }

        [CommandParameter(Name = "navigateToRecordAfterCreation")]
        public bool NavigateToRecordAfterCreation { get; set; }
        
        [CommandParameter(Name = "canExecute")]
        public ScriptCollectionProperty CanExecuteScripts { get; set; }
        
        [CommandParameter(Name = "initializer")]
        public ScriptCollectionProperty InitializerScripts { get; set; }

        /// <summary>
        /// From here on, no property has a CommandParameter name. They cover a silent flag,
        /// initializers, initialization parameters, initial field values keyed by field name, and
        /// an open-after-saving flag.
        /// </summary>
        public bool Silent { get; set; }

        public IDataObjectInitializerCollection Initializers { get; set; }

        public IDataObjectInitializationParameters InitializationParameters { get; set; }

        public System.Collections.Generic.Dictionary<LorleRix.DomainEntity.FieldName, object> InitialFieldValues { get; set; }

        public bool OpenAfterSaving { get; set; }

        #endregion
        
        #region Constructors & Factories
        #endregion
        
        #region Methods
        #endregion
    }
}
