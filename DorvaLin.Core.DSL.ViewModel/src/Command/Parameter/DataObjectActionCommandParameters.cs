/*
 * Holds the parameters of a data-object action command, each bound by its CommandParameter name.
 * They cover the target object type, the script collections for the can-execute check and for
 * execution, and the validation mode.
 */
using DorvaLin.Core.DSL.Model.Command.Property;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Command.Parameter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public class DataObjectActionCommandParameters : CommandParameters
    {
        #region Properties
        
        [CommandParameter(Name = "targetType")]
        public ObjectType TargetObjectType { get; set; }

        [CommandParameter(Name = "canExecute")]
        public ScriptCollectionProperty CanExecuteScripts { get; set; }

        [CommandParameter(Name = "execute")]
        public ScriptCollectionProperty ExecuteScripts { get; set; }

        /// <summary>
        /// Stays ValidationMode.Default when no value is bound.
        /// </summary>
        [CommandParameter(Name = "validationMode")]
        public ValidationMode ValidationMode { get; set; } = ValidationMode.Default;

        #endregion
        
        #region Constructors & Factories
        #endregion
        
        #region Methods
        #endregion
    }
}
