/*
 * Creates expandable permission-entry item view models. Each call passes the factory's seven
 * services, which are the same instances for every item, along with that call's permission entry,
 * owning data object and owner form. The factory keeps no state beyond those services, so each
 * call returns a new item and nothing is cached or shared between items except the services.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service.ErrorHandling;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items
{
public class InternalPermissionItemViewModelFactory : IInternalPermissionItemViewModelFactory
{
    private readonly IImageProviders _imageProviders;
    private readonly INavigationDecisionService _navigationDecisionService;
    private readonly INavigationService _navigationService;
    private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
    private readonly IDataObjectRepository _dataObjectRepository;
    private readonly IGeneralExceptionHandler _generalExceptionHandler;
    private readonly INavigationHelper _navigationHelper;

    /// <summary>
    /// All seven services are only stored here and forwarded unchanged to every item the factory
    /// creates.
    /// </summary>
    public InternalPermissionItemViewModelFactory(IImageProviders imageProviders, INavigationDecisionService
        navigationDecisionService, INavigationService navigationService, IObjectTypeDefinitionRepository
        objectTypeDefinitionRepository, IDataObjectRepository dataObjectRepository, IGeneralExceptionHandler
        generalExceptionHandler, INavigationHelper navigationHelper)
    {
        _imageProviders = imageProviders;
        _navigationDecisionService = navigationDecisionService;
        _navigationService = navigationService;
        _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        _dataObjectRepository = dataObjectRepository;
        _generalExceptionHandler = generalExceptionHandler;
        _navigationHelper = navigationHelper;
    }

    /// <summary>
    /// Each call builds a separate item bound to the given entry, owner data object and form. The
    /// arguments are passed through as given, in the order the item's constructor expects.
    /// </summary>
    public IInternalPermissionExpandableItemViewModel CreateExpandableItem(ICoreDirectPermissionEntry entry, ICoreDataObject ownerCoreDataObject, IFormViewModel ownerForm)
    {
        return new InternalPermissionExpandableItemViewModel(
            _imageProviders, _navigationDecisionService, _navigationService, _objectTypeDefinitionRepository, _dataObjectRepository, _generalExceptionHandler,
            _navigationHelper, entry, ownerCoreDataObject, ownerForm);
    }
}
}
