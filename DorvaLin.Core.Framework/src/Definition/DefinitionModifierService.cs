/*
 * Forwards three definition-loading notifications (app definitions loaded, object types loaded,
 * settings loaded) to every modifier held by the base collection registry. All three go through
 * one shared loop, which logs and swallows any exception a modifier throws so that the remaining
 * modifiers still run.
 */
using System;
using VelreRa.Logging;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Common.Pluggable.Registry;
using DorvaLin.Core.Framework.Definition.Modifier;

namespace DorvaLin.Core.Framework.Definition
{
  internal class DefinitionModifierService : AppConstructCollectionRegistryBase<IDefinitionModifier, DefinitionModifierAttribute>, IDefinitionModifierService
  {
    private readonly ISession _session;

    public DefinitionModifierService(IAppConstructTypeResolver appConstructTypeResolver, IAppConstructFactory appConstructFactory, ISession session) : base(appConstructTypeResolver, appConstructFactory)
    {
      _session = session;
    }

    public void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
    {
      CallForEachModifier(modifier => modifier.OnAppDefinitionsLoaded(craftyAppDefinitions));
    }

    public void OnObjectTypesLoaded(ICraftyAppDefinitions craftyAppDefinitions, ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions)
    {
      CallForEachModifier(modifier => modifier.OnObjectTypesLoaded(craftyAppDefinitions, craftyObjectTypeDefinitions));
    }

    public void OnSettingsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
    {
      // Settings modifiers also get the session's current settings, read from the injected session
      // at the moment of the call rather than captured at construction.
      CallForEachModifier(modifier => modifier.OnSettingsLoaded(craftyAppDefinitions, _session.Settings));
    }

    /// <summary>
    /// Runs the action once for each item in Items. When one modifier throws, the error is logged
    /// with that modifier's runtime type name and the loop moves on, so callers never see a
    /// modifier's exception.
    /// </summary>
    private void CallForEachModifier(Action<IDefinitionModifier> action)
    {
      foreach (var modifier in Items)
      {
        try
        {
          action(modifier);
        }
        catch (Exception ex)
        {
          Logger.Error($"Error executing definition modifier \"{modifier.GetType().Name}\"", ex);
        }
      }
    }

    private static readonly ILogger Logger = LogManager.Get<DefinitionModifierService>();
  }
}
