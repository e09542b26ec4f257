/*
 * Keeps the backing value generators that describe linked objects and picks one for each link.
 * When the registry data is initialized, it creates the FieldsToSave and fallback generators
 * through the app construct factory. It then resolves every type carrying
 * CustomBackingValueGeneratorAttribute, creates each one and stores it under the object type name
 * given in its attribute. GetBackingValueGenerator reads this state and never changes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Common.Pluggable.Registry;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking.BackingValue
{
    internal class BackingValueGeneratorRepository : RegistryBase< BackingValueGeneratorRepository.RegistryData >,
                                                         IBackingValueGeneratorRepository
    {
        private readonly IAppConstructTypeResolver _appConstructTypeResolver;
        private readonly IAppConstructFactory _appConstructFactory;

        public BackingValueGeneratorRepository( IAppConstructTypeResolver appConstructTypeResolver,
                                                IAppConstructFactory appConstructFactory )
        {
            _appConstructTypeResolver = appConstructTypeResolver;
            _appConstructFactory      = appConstructFactory;
        }

        /// <summary>
        /// The two default generators are set before any custom ones, so both exist even when no
        /// custom type is found.
        /// </summary>
        protected override void InitializeData()
        {
            // add default backing value generator
            Data.FieldsToSaveGenerator = CreateBackingValueGenerator( typeof( FieldsToSaveBackingValueGenerator ) );
            Data.FallbackGenerator     = CreateBackingValueGenerator( typeof( FallbackBackingValueGenerator ) );

            // add custom backing value generator
            IEnumerable< IBackingValueGenerator > customBackingValueGenerators =
                    CreateCustomBackingValueGenerators();
            foreach ( var backingValueGenerator in customBackingValueGenerators )
            {
                RegisterCustomBackingValueGenerator( backingValueGenerator );
            }
        }

        /// <summary>
        /// The Select is lazy, so each custom generator is only created while the foreach in
        /// InitializeData walks the sequence.
        /// </summary>
        private IEnumerable< IBackingValueGenerator > CreateCustomBackingValueGenerators()
        {
            IEnumerable< Type > customBackingValueGeneratorTypes =
                    _appConstructTypeResolver.GetAppConstructTypes< CustomBackingValueGeneratorAttribute >();

            IEnumerable< IBackingValueGenerator > customBackingValueGenerators =
                    customBackingValueGeneratorTypes.Select( CreateBackingValueGenerator );
            
            return customBackingValueGenerators;
        }

        private IBackingValueGenerator CreateBackingValueGenerator( Type backingValueGeneratorType )
        {
            return _appConstructFactory.Create< IBackingValueGenerator >( backingValueGeneratorType );
        }

        /// <summary>
        /// The attribute is read from the runtime type of the created instance. A generator whose
        /// attribute is missing or whose name is empty is skipped without any error, and lookups
        /// for its type go to the fallback.
        /// </summary>
        private void RegisterCustomBackingValueGenerator( IBackingValueGenerator backingValueGenerator )
        {
            var customBackingValueGeneratorAttribute =
                    backingValueGenerator.GetType().GetTypeInfo()
                                         .GetCustomAttribute< CustomBackingValueGeneratorAttribute >();
            ObjectTypeName objectTypeName = customBackingValueGeneratorAttribute?.ObjectTypeName;
            
            // registration might be not possible because of investigation errors (missing attribute)
            if ( !string.IsNullOrEmpty( objectTypeName ) )
            {
                // Indexer assignment rather than Add: if two generators name the same object type,
                // the one registered later replaces the earlier one and no exception is thrown.
                Data.CustomGenerators[objectTypeName] = backingValueGenerator;
            }
        }

        /// <summary>
        /// Precedence, traced: a field definition with FieldsToSave ["A","B"] gets the FieldsToSave
        /// generator even if a custom generator is registered for the target type. A null
        /// definition or an empty list falls through to the lookup by targetObjectType.Name, and an
        /// unregistered name returns the fallback.
        /// </summary>
        public IBackingValueGenerator GetBackingValueGenerator( ObjectType targetObjectType,
                                                                IFieldDefinition linkFieldDefinition )
        {
            // "FieldsToSave" has highest precedence
            if ( linkFieldDefinition?.FieldsToSave?.Any() ?? false )
            {
                return Data.FieldsToSaveGenerator;
            }

            IBackingValueGenerator backingValueGenerator;
            if ( Data.CustomGenerators.TryGetValue( targetObjectType.Name, out backingValueGenerator ) )
            {
                return backingValueGenerator;
            }
            
            return Data.FallbackGenerator;
        }

        /// <summary>
        /// State filled by InitializeData. CustomGenerators starts as an empty dictionary, so
        /// lookups work even when no custom generators are registered.
        /// </summary>
        internal class RegistryData
        {
            public IBackingValueGenerator FieldsToSaveGenerator { get; set; }
            public IBackingValueGenerator FallbackGenerator     { get; set; }
            public Dictionary< ObjectTypeName, IBackingValueGenerator > CustomGenerators 
            { 
                get; 
                set; 
            } = new Dictionary< ObjectTypeName, IBackingValueGenerator >();
        }
    }
}
