using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
    /// <summary>
    /// Map action for the address's first postal address (STREET1, ZIP1, TOWN1, GWSTATE1, COUNTRY1,
    /// the fields of AddressBlockViewModel's first brick); shown while one of them holds text.
    /// </summary>
    public sealed class AddressMapActionViewModel : AddressActionViewModel
    {
        private readonly IMapService _mapService;
        private readonly ICoreDataObject _coreDataObject;

        public override ICrossImage Icon { get; } = CrossImage.FromResource("businesscard_icon_map");

        public override bool Visibility =>
            !string.IsNullOrWhiteSpace($"{Street}{ZipCode}{City}{State}{Country}");

        public override ICommand ExecuteCommand => new SimpleCommand(Execute);

        private string Street => GetDisplayValue("STREET1");
        private string ZipCode => GetDisplayValue("ZIP1");
        private string City => GetDisplayValue("TOWN1");
        private string State => GetDisplayValue("GWSTATE1");
        private string Country => GetDisplayValue("COUNTRY1");

        public AddressMapActionViewModel(IMapService mapService, ICoreDataObject coreDataObject)
        {
            _mapService = mapService;
            _coreDataObject = coreDataObject;
        }

        private string GetDisplayValue(string fieldName)
        {
            return _coreDataObject.ObjectTypeDefinition.Fields.ContainsKey(fieldName)
                ? _coreDataObject[fieldName].DisplayValue
                : null;
        }

        private void Execute()
        {
            // The map opens without waiting for it to finish, as in AddressBlockViewModel.
            _mapService.OpenMapAsync(Street, City, Country, ZipCode, State).Forget();
        }

        public override void OnShownAgain()
        {
            OnPropertyChanged(nameof(Visibility));
        }
    }
}
