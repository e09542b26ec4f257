/*
 * Fills in DependentParentType on the object type definitions that the backend handler lists as
 * dependent, once object types are loaded.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;
using LorleRix.Backend.Services.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    [DefinitionModifier]
    public class DependentParentTypeDefinitionModifier : DefinitionModifierBase
    {
        private readonly IBackendDependentObjectHandler _backendDependentObjectHandler;

        public DependentParentTypeDefinitionModifier(IBackendDependentObjectHandler backendDependentObjectHandler)
        {
            _backendDependentObjectHandler = backendDependentObjectHandler;
        }

        public override void OnObjectTypesLoaded(ICraftyAppDefinitions craftyAppDefinitions,
            ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions)
        {
            base.OnObjectTypesLoaded(craftyAppDefinitions, craftyObjectTypeDefinitions);

            foreach (var dependentTypeName in _backendDependentObjectHandler.AllDependentTypes)
            {
                // All four conditions must hold: the dependent type is defined, it is not already
                // flagged IsDependent, the handler names a parent for it, and that parent is
                // defined too. Otherwise the type is skipped without error.
                if (craftyObjectTypeDefinitions.ObjectTypeDefinitions.TryGetValue(dependentTypeName, out var dependentObjectTypeDefinition) 
                    && !dependentObjectTypeDefinition.IsDependent 
                    && _backendDependentObjectHandler.TryGetParentType(dependentTypeName, out var parentTypeName) 
                    && craftyObjectTypeDefinitions.ObjectTypeDefinitions.TryGetValue(parentTypeName, out var parentObjectTypeDefinition))
                {
                    // The parent's ObjectType, not its definition object, is stored on the
                    // dependent definition.
                    dependentObjectTypeDefinition.DependentParentType = parentObjectTypeDefinition.ObjectType;
                }
            }
        }
    }
}
