/*
 * Business card action bound to the WWWFIELDSTR field, always enabled and shown with the www icon.
 * For each field it builds a BusinessCardWebActionItem that receives the system services.
 */
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.BusinessCard
{
    public sealed class BusinessCardWebAction : BusinessCardIndexedFieldAction
    {
        private readonly ISystemServices _systemServices;

        public override string Icon
        {
            get { return "businesscard_icon_www"; }
        }

        public override bool Enabled
        {
            get { return true; }
        }

        /// <summary>
        /// Passes the field name and 10 to the base constructor; only the system services are kept
        /// here, for the items created later.
        /// </summary>
        public BusinessCardWebAction(IWindowManager windowManager, ISystemServices systemServices,
            IPopupViewModelFactory popupViewModelFactory, ICoreDataObject coreDataObject)
            : base(windowManager, popupViewModelFactory, coreDataObject, (FieldName)"WWWFIELDSTR", 10)
        {
            _systemServices = systemServices;
        }

        /// <summary>
        /// Each call returns a new item for the given field.
        /// </summary>
        protected override ICommandItem CreateActionCommandItem(ICoreField field)
        {
            return new BusinessCardWebActionItem(_systemServices, field);
        }
    }
}
