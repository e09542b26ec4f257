using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency
{
    /// <summary>
    /// Defines a <see cref="ICoreDataObjectListener"/> instance base type that is used
    /// by all in-editing consistency rule checks.
    /// </summary>
    public abstract class ConsistencyRuleListener : CoreDataObjectListenerBase
    {
        /// <summary>
        /// Sealed so that every subclass registers its rules in the same way when a data object is
        /// created; the cast requires the object to be an ICoreXrmObject.
        /// </summary>
        public sealed override void OnCreate(ICoreDataObject coreDataObject)
        {
            foreach (var rule in CreateRules(((ICoreXrmObject) coreDataObject).ObjectTypeDefinition))
                rule.Register(coreDataObject);
        }

        /// <summary>
        /// Called once for each created data object; each rule that is yielded is registered on
        /// that object.
        /// </summary>
        protected abstract IEnumerable<IConsistencyRule> CreateRules(IObjectTypeDefinition objectTypeDefinition);
    }
}
