/*
 * Finds non-abstract types in the repository's app construct assemblies that carry
 * AppConstructAttribute-derived attributes valid for the configured backend. It answers lookups by
 * attribute type, or by attribute type plus id. Both indexes are built once on first use through
 * Lazy. The first groups descriptors by each attribute's concrete type. The second is derived from
 * the first and keeps only descriptors that yield an id. After the first build the results are
 * fixed, so later changes to the assemblies or backend are not reflected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelreRa.Collection;
using DorvaLin.Core.Base.Interface;
using LorleRix.Backend.Server.Configuration;

namespace DorvaLin.Core.Framework.Common.Pluggable.AppConstruct
{
   public class AppConstructTypeResolver : IAppConstructTypeResolver
   {
      private readonly object _appConstructLock = new object();
      private readonly IAssemblyRepository _assemblyRepository;
      private readonly IServerConfiguration _serverConfiguration;
      /// <summary>
      /// Keyed by the attribute's concrete runtime type. A descriptor filed under a derived
      /// attribute type is not found when asking for its base type.
      /// </summary>
      private readonly Lazy<IDictionary<Type, IList<AppConstructDescriptor>>> _appConstructTypesLazy;
      /// <summary>
      /// Second index keyed by attribute type and id. Building it forces the first index.
      /// </summary>
      private readonly Lazy<TwoLevelKeyDictionary<Type, string, AppConstructDescriptor>> _appConstructTypesWithIdsLazy;

      public AppConstructTypeResolver(IAssemblyRepository assemblyRepository, IServerConfiguration serverConfiguration)
      {
         _assemblyRepository = assemblyRepository;
         _serverConfiguration = serverConfiguration;

         // Construction does no scanning. Each index is computed on its first Value read, using
         // Lazy's default thread-safe mode.
         _appConstructTypesLazy = new Lazy<IDictionary<Type, IList<AppConstructDescriptor>>>(CollectAppConstructTypes);
         _appConstructTypesWithIdsLazy =
            new Lazy<TwoLevelKeyDictionary<Type, string, AppConstructDescriptor>>(
               CollectAppConstructTypesWithIds);
      }

      private IDictionary<Type, IList<AppConstructDescriptor>> CollectAppConstructTypes()
      {
         var result = new Dictionary<Type, IList<AppConstructDescriptor>>();

         foreach (var appConstructAssembly in _assemblyRepository.AppConstructAssemblies)
         {
            CollectAppConstructTypesFromAssembly(result, appConstructAssembly);
         }

         return result;
      }

      private void CollectAppConstructTypesFromAssembly(IDictionary<Type, IList<AppConstructDescriptor>> appConstructTypes, Assembly assembly)
      {
         // Abstract types are skipped before attribute inspection. Attributes are read with
         // inherit false, so only attributes declared on the type itself count.
         foreach (var typeInfo in assembly.DefinedTypes.Where(typeInfo => !typeInfo.IsAbstract).AsParallel())
         {
            var appConstructAttributes = typeInfo.GetCustomAttributes<AppConstructAttribute>(false).Where(IsAppConstructAvailable);

            foreach (var appConstructAttribute in appConstructAttributes)
            {
               if (IsAppConstructAvailable(appConstructAttribute))
               {
                  // A type carrying two qualifying attributes of different types lands in two
                  // buckets. Each bucket is keyed by the attribute's own type rather than by
                  // AppConstructAttribute.
                  GetAppConstructTypeBucket(appConstructTypes, appConstructAttribute.GetType()).Add(
                     new AppConstructDescriptor(typeInfo.AsType(), appConstructAttribute));
               }
            }
         }
      }

      private bool IsAppConstructAvailable(AppConstructAttribute appConstructAttribute)
      {
         // Attributes without a backend apply everywhere. One that names a backend is kept only
         // when it equals the server configuration's backend, compared with ==.
         var isAppConstructAvailable = !appConstructAttribute.BackendSpecified ||
                                       appConstructAttribute.Backend == _serverConfiguration.Backend;
         return isAppConstructAvailable;
      }

      private IList<AppConstructDescriptor> GetAppConstructTypeBucket(IDictionary<Type, IList<AppConstructDescriptor>> appConstructTypes,
         Type appConstructAttributeType)
      {
         // Lookup and creation of a bucket happen together under _appConstructLock, so each
         // attribute type gets one list.
         lock (_appConstructLock)
         {
            if (appConstructTypes.TryGetValue(appConstructAttributeType, out var appConstructTypeBucket))
            {
               return appConstructTypeBucket;
            }

            appConstructTypeBucket = new List<AppConstructDescriptor>();
            appConstructTypes[appConstructAttributeType] = appConstructTypeBucket;

            return appConstructTypeBucket;
         }
      }

      /// <summary>
      /// Walks every descriptor from the first index and keeps only those whose TryGetId succeeds.
      /// Each one is stored under its bucket's attribute type and the id.
      /// </summary>
      private TwoLevelKeyDictionary<Type, string, AppConstructDescriptor> CollectAppConstructTypesWithIds()
      {
         var result = new TwoLevelKeyDictionary<Type, string, AppConstructDescriptor>();

         foreach (var appConstructTypesEntry in _appConstructTypesLazy.Value)
         {
            foreach (var appConstructDescriptor in appConstructTypesEntry.Value)
            {
               if (appConstructDescriptor.TryGetId(out var id))
               {
                  result.Set(appConstructTypesEntry.Key, id, appConstructDescriptor);
               }
            }
         }

         return result;
      }

      public IEnumerable<Type> GetAppConstructTypes<TAttributeType>()
         where TAttributeType : AppConstructAttribute
      {
         // The bucket is found only by exact attribute type. When no type carried that attribute,
         // an empty sequence is returned rather than null.
         if (_appConstructTypesLazy.Value.TryGetValue(typeof(TAttributeType), out var appConstructTypes))
         {
            return appConstructTypes.Select(descriptor => descriptor.Type);
         }

         return Enumerable.Empty<Type>();
      }

      public bool TryGetAppConstructTypeWithId<TAttributeType>(string id, out Type appConstructType)
         where TAttributeType : AppConstructAttribute
      {
         // On a miss the out value is null and the result is false.
         if (!_appConstructTypesWithIdsLazy.Value.TryGetValue(typeof(TAttributeType), id, out var appConstructDescriptor))
         {
            appConstructType = null;
            return false;
         }

         appConstructType = appConstructDescriptor.Type;
         return true;
      }

      public bool TryGetAppConstructAttributeWithId<TAttributeType>(string id, out TAttributeType attribute)
         where TAttributeType : AppConstructAttribute
      {
         attribute = null;

         if (_appConstructTypesWithIdsLazy.Value.TryGetValue(typeof(TAttributeType), id, out var appConstructDescriptor))
         {
            // The result is true only when a descriptor is found and its attribute casts to
            // TAttributeType. Otherwise attribute stays null.
            attribute = appConstructDescriptor.Attribute as TAttributeType;
         }

         return attribute != null;
      }
   }
}
