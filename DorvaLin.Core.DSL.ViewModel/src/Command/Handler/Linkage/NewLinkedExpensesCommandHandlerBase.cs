/*
 * Creates a new Expenses object linked from a source form. The target object type is looked up by
 * the Expenses object type name, and a missing definition gives a null type. The initializers
 * built for that type receive the subclass's Type value. Subclasses differ only in the Type they
 * supply.
 */
using System;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    public abstract class NewLinkedExpensesCommandHandlerBase : NewLinkedCommandHandler
    {
        protected readonly IFeatureSet FeatureSet;
        /// <summary>
        /// Category pushed into each GwExpensesObjectInitializer the factory hands to the callback
        /// below; other initializer kinds never see it.
        /// </summary>
        protected abstract ExpensesUtil.Type Type { get; }

        protected NewLinkedExpensesCommandHandlerBase(IDataObjectInitializerFactory dataObjectInitializerFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler,
            IFeatureSet featureSet,
            IDataObjectRepository dataObjectRepository) : base(
            dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, dataObjectRepository)
        {
            FeatureSet = featureSet;
        }

        protected override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType,
            IFormViewModel sourceForm, NewLinkedCommandParameters parameters)
        {
            // The callback only touches GwExpensesObjectInitializer instances, so any other
            // initializer in the collection passes through unchanged.
            return DataObjectInitializerFactory.CreateExpensesInitializers(objectType, sourceForm,
                initializer =>
                {
                    if (initializer is GwExpensesObjectInitializer expensesObjectInitializer)
                    {
                        expensesObjectInitializer.Type = Type;
                    }
                });
        }

        protected override ObjectType GetTargetObjectType(IFormViewModel sourceForm, NewLinkedCommandParameters parameters)
        {
            // The null-conditional turns a missing Expenses definition into a null target type
            // instead of a NullReferenceException.
            return GetExpensesDefinition()?.ObjectType;
        }

        private ObjectTypeDefinition GetExpensesDefinition()
        {
            try
            {
                return ObjectTypeDefinitionRepository.ResolveByObjectTypeName(ObjectTypeNames.Expenses);
            }
            catch (DefinitionNotFoundException)
            {
                // Only DefinitionNotFoundException is mapped to null; any other exception from the
                // repository still propagates to the caller.
                return null;
            }
        }
    }
}
