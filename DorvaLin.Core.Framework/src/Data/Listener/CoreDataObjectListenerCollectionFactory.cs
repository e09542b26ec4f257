/*
 * A registry that discovers listener types carrying listener attributes and turns each attribute
 * into a descriptor. CreateItems supplies the descriptors that the base registry exposes as Data.
 * Create filters those descriptors by object type name and editing state. It then builds one
 * listener instance for each match through the app construct factory. Descriptors hold only types,
 * so listeners are created fresh on each Create call rather than shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Common.Pluggable.Registry;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Listener
{
    public class CoreDataObjectListenerCollectionFactory : CollectionRegistryBase<CoreDataObjectListenerCollectionFactory.ListenerDescriptor>, ICoreDataObjectListenerCollectionFactory
    {
        public class ListenerDescriptor
        {
            public Type ListenerType { get; }
            private readonly ObjectTypeName _objectTypeName;
            private readonly bool _editingOnly;

            internal ListenerDescriptor(ObjectTypeName objectTypeName, bool editingOnly, Type listenerType)
            {
                ListenerType = listenerType;
                _objectTypeName = objectTypeName;
                _editingOnly = editingOnly;
            }

            /// <summary>
            /// A descriptor matches when its name is the wildcard or equals the given name, and it
            /// is not editing-only unless the object is being edited. Example: a descriptor ("*",
            /// editingOnly true) checked with editingObject false returns false.
            /// </summary>
            public bool AppliesToObject(ObjectTypeName objectTypeName, bool editingObject)
            {
                if (_objectTypeName != CoreDataObjectListenerBase.AllObjectTypeNames && _objectTypeName != objectTypeName)
                {
                    return false;
                }

                if (_editingOnly && !editingObject)
                {
                    return false;
                }

                return true;
            }
        }

        private readonly IAppConstructTypeResolver _appConstructTypeResolver;
        private readonly IAppConstructFactory _appConstructFactory;

        public CoreDataObjectListenerCollectionFactory(IAppConstructTypeResolver appConstructTypeResolver, IAppConstructFactory appConstructFactory)
        {
            _appConstructTypeResolver = appConstructTypeResolver;
            _appConstructFactory = appConstructFactory;
        }

        protected override IEnumerable<ListenerDescriptor> CreateItems()
        {
            // Each listener type can yield several descriptors, one per attribute. Null
            // descriptors are dropped.
            return GetListenerTypes()
                .SelectMany(CreateListenerDescriptors)
                .Where(descriptor => descriptor != null);
        }

        private IEnumerable<Type> GetListenerTypes()
        {
            // Union removes a type found by both lookups. Because the all-types attribute derives
            // from the named one, the same type may be returned by both.
            return GetListenerTypes<CoreDataObjectListenerForAllObjectTypeNamesAttribute>()
                .Union(GetListenerTypes<CoreDataObjectListenerAttribute>());
        }

        private IEnumerable<Type> GetListenerTypes<TAttribute>()
            where TAttribute : AppConstructAttribute
        {
            return _appConstructTypeResolver.GetAppConstructTypes<TAttribute>();
        }

        private IEnumerable<ListenerDescriptor> CreateListenerDescriptors(Type listenerType)
        {
            // The generic lookup also returns derived
            // CoreDataObjectListenerForAllObjectTypeNamesAttribute instances. A class that carries
            // several attributes therefore gets one descriptor for each.
            foreach (var coreDataObjectListenerAttribute in listenerType.GetTypeInfo().GetCustomAttributes<CoreDataObjectListenerAttribute>())
            {
                yield return new ListenerDescriptor(
                    coreDataObjectListenerAttribute.ObjectTypeName,
                    coreDataObjectListenerAttribute.EditingOnly,
                    listenerType);
            }
        }

        /// <summary>
        /// Returns a new array on every call. The array is empty when no descriptor matches.
        /// </summary>
        public IReadOnlyCollection<ICoreDataObjectListener> Create(ObjectTypeName objectTypeName, bool editingObject)
        {
            return Data
                .Where(descriptor => descriptor.AppliesToObject(objectTypeName, editingObject))
                .Select(CreateListener)
                .ToArray();
        }

        private ICoreDataObjectListener CreateListener(ListenerDescriptor listenerDescriptor)
        {
            return _appConstructFactory.Create<ICoreDataObjectListener>(listenerDescriptor.ListenerType);
        }
    }
}
