/*
 * Parameters of a link command, each bound by its CommandParameter name. They hold a search intent
 * id and a search filter, the target object type, a link attribute, and the source and target
 * roles.
 */
using DorvaLin.Core.DSL.Model.Command.Property;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Command.Parameter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public class LinkToCommandParameters : CommandParameters
    {
        #region Properties
        
        [CommandParameter(Name = "searchIntent")]
        public string SearchIntentId { get; set; }

        [CommandParameter(Name = "targetType")]
        public ObjectType TargetObjectType { get; set; }

        [CommandParameter(Name = "linkAttribute")]
        public string LinkAttribute { get; set; }

        [CommandParameter(Name = "sourceRole")]
        public string SourceRole { get; set; }

        [CommandParameter(Name = "targetRole")]
        public string TargetRole { get; set; }

        [CommandParameter(Name = "searchFilter")]
        public CommandParameterQueryProperty SearchFilter { get; set; }

        #endregion
        
        #region Constructors & Factories
        #endregion
        
        #region Methods
        #endregion
    }
}
