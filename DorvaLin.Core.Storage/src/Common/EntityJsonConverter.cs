/*
 * Turns entities into JSON and back with Newtonsoft.Json, always with a depth limit of 1024.
 * Serializing can also take a caller's contract resolver, whose settings are built once and then
 * cached.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DorvaLin.Core.Storage.Common
{
  public static class EntityJsonConverter
  {
    private static JsonSerializerSettings CreateDefaultSerializerSettings()
    {
      var settings = new JsonSerializerSettings();
      // Caps reader nesting at 1024 levels, and every settings object made here starts from this.
      settings.MaxDepth = 1024;
      return settings;
    }

    private static readonly JsonSerializerSettings DefaultSerializerSettings = CreateDefaultSerializerSettings();

    /// <summary>
    /// Settings are cached per contract resolver instance, so each resolver gets one settings
    /// object reused on later calls; access to the dictionary is locked.
    /// </summary>
    private static readonly Dictionary<IContractResolver, JsonSerializerSettings>
      SerializerSettingsForContactResolvers = new Dictionary<IContractResolver, JsonSerializerSettings>();

    /// <summary>
    /// Deserialization never uses a contract resolver, only the shared default settings.
    /// </summary>
    public static TEntity Deserialize<TEntity>(string json)
    {
      return JsonConvert.DeserializeObject<TEntity>(json, DefaultSerializerSettings);
    }

    public static string Serialize<TEntity>(TEntity entity, IContractResolver contractResolver = null)
    {
      return JsonConvert.SerializeObject(entity, GetSerializerSettings(contractResolver));
    }

    private static JsonSerializerSettings GetSerializerSettings(IContractResolver contractResolver)
    {
      // With no resolver, the shared default settings are returned without any lookup or lock.
      if (contractResolver == null)
      {
        return DefaultSerializerSettings;
      }

      JsonSerializerSettings contractResolverRelatedJsonSerializerSettings;
      // The lock spans both the lookup and the insert, so two threads asking for the same new
      // resolver share one settings object. Entries are never removed, so each distinct resolver
      // instance stays referenced.
      lock (SerializerSettingsForContactResolvers)
      if (!SerializerSettingsForContactResolvers.TryGetValue(contractResolver,
        out contractResolverRelatedJsonSerializerSettings))
      {
        contractResolverRelatedJsonSerializerSettings = CreateDefaultSerializerSettings();
        contractResolverRelatedJsonSerializerSettings.ContractResolver = contractResolver;
        SerializerSettingsForContactResolvers[contractResolver] = contractResolverRelatedJsonSerializerSettings;
      }

      return contractResolverRelatedJsonSerializerSettings;
    }
  }
}
