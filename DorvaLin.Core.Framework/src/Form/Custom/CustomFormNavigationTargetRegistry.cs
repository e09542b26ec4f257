/*
 * Maps intent ids to custom form content types and acts as a navigation request factory for them.
 * The constructor registers the instance with the custom navigation target registry, Register
 * stores one type per intent id in a session-aware cache, and TryCreate instantiates the stored
 * type through the app construct factory and builds the request with the custom form navigation
 * factory.
 */
using VelreRa.Caching;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.Framework.Form.Custom
{
  internal class CustomFormNavigationTargetRegistry : ICustomFormNavigationTargetRegistry, ICustomNavigationRequestFactory
  {
    private readonly IAppConstructFactory _appConstructFactory;
    private readonly ICustomFormNavigationFactory _customFormNavigationFactory;
    private readonly SessionAwareKeyValueCache<string, System.Type> _customFormTypes;

    public CustomFormNavigationTargetRegistry(ICustomNavigationTargetRegistry customNavigationTargetRegistry, IAppConstructFactory appConstructFactory, ICustomFormNavigationFactory customFormNavigationFactory, ISessionAwareCacheManager sessionAwareCacheManager)
    {
      _appConstructFactory = appConstructFactory;
      _customFormNavigationFactory = customFormNavigationFactory;
      _customFormTypes = new SessionAwareKeyValueCache<string, System.Type>(sessionAwareCacheManager);

      // Registering itself in the constructor makes the instance available as a factory as soon as
      // it is built, before any intent id has been registered.
      customNavigationTargetRegistry.RegisterFactory(this);
    }

    public void Register<T>(string intentId) where T : ICustomFormContent
    {
      // Assigning through the indexer means registering the same intent id twice keeps the later
      // type.
      _customFormTypes[intentId] = typeof(T);
    }

    public bool CanCreate(IFormViewModel sourceForm, IntentProperty intentProperty)
    {
      return _customFormTypes.ContainsKey(intentProperty.Id);
    }

    public bool TryCreate(IFormViewModel sourceForm, IntentProperty intentProperty, NavigationFlags navigationFlags, out NavigationRequest navigationRequest)
    {
      navigationRequest = null;
      // An unknown intent id yields false with a null request; only registered ids lead to a
      // content instance being created.
      if (!_customFormTypes.TryGetValue(intentProperty.Id, out var customFormContentType))
        return false;

      var customFormContent = _appConstructFactory.Create<ICustomFormContent>(customFormContentType);
      navigationRequest = _customFormNavigationFactory.Create(sourceForm, customFormContent, navigationFlags);
      return true;
    }
  }
}
