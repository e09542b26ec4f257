/*
 * Registry that maps object type names to dependent-object sorters found by attribute.
 * InitializeData scans the types the resolver reports for CoreDependentObjectSorterAttribute,
 * creates one sorter per attribute through the factory and stores it in Data.Sorters. Get then
 * looks sorters up by the object type's name. Types with no registration fall back to a sorter
 * that returns its input unchanged.
 */
using VelreRa.Logging;
using System.Collections.Generic;
using System.Reflection;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Common.Pluggable.Registry;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.DependentObjects
{
    internal sealed class CoreDependentObjectSorterRepository : RegistryBase<CoreDependentObjectSorterRepository.RepositoryData>, ICoreDependentObjectSorterRepository
    {
        private readonly IAppConstructTypeResolver _appConstructTypeResolver;
        private readonly IAppConstructFactory _appConstructFactory;

        public class RepositoryData
        {
            /// <summary>
            /// Keyed by object type name; a later registration for the same name overwrites an
            /// earlier one.
            /// </summary>
            internal IDictionary<ObjectTypeName, ICoreDependentObjectSorter> Sorters { get; } = new Dictionary<ObjectTypeName, ICoreDependentObjectSorter>();
        }

        public CoreDependentObjectSorterRepository(IAppConstructTypeResolver appConstructTypeResolver, IAppConstructFactory appConstructFactory)
        {
            _appConstructTypeResolver = appConstructTypeResolver;
            _appConstructFactory = appConstructFactory;
        }

        public ICoreDependentObjectSorter Get(ObjectType objectType)
        {
            if (objectType == null)
            {
                return DefaultCoreDependentObjectSorter.Instance;
            }

            // A null type and an unregistered name both give the pass-through default, so Get
            // never returns null.
            return Data.Sorters.TryGetValue(objectType.Name, out var sorter) ? sorter : DefaultCoreDependentObjectSorter.Instance;
        }

        protected override void InitializeData()
        {
            foreach (var appConstructType in _appConstructTypeResolver.GetAppConstructTypes<CoreDependentObjectSorterAttribute>())
            {
                // A type may carry several attributes, and each one with a name gets its own
                // sorter instance, so one class can serve several object types.
                var attributes = appConstructType.GetTypeInfo().GetCustomAttributes<CoreDependentObjectSorterAttribute>();
                if (attributes == null)
                {
                    continue;
                }

                foreach (var attribute in attributes)
                {
                    if (attribute.ObjectTypeName == null)
                    {
                        continue;
                    }

                    var sorter = _appConstructFactory.Create<ICoreDependentObjectSorter>(appConstructType);
                    if (sorter != null)
                    {
                        // When two types claim the same name, the one the resolver yields last
                        // wins, because the indexer replaces the entry without error.
                        Data.Sorters[attribute.ObjectTypeName] = sorter;
                    }
                }
            }
        }

        internal sealed class DefaultCoreDependentObjectSorter : ICoreDependentObjectSorter
        {
            public static readonly DefaultCoreDependentObjectSorter Instance = new DefaultCoreDependentObjectSorter();

            public IEnumerable<IDependentCoreDataObject> Sort(IEnumerable<IDependentCoreDataObject> dependentObjects)
            {
                // Returns the same sequence it was given, so the loaded order is kept.
                return dependentObjects;
            }
        }
    }
}
