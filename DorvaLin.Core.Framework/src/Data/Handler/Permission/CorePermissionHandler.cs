using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Handler.Permission.Direct;
using DorvaLin.Core.Framework.Data.Handler.Permission.External;
using DorvaLin.Core.Framework.Data.Handler.Permission.ForeignAccess;

namespace DorvaLin.Core.Framework.Data.Handler.Permission
{
    /// <summary>
    /// Combines the direct, foreign access and external permission handlers of one record: their
    /// writability overrides are combined, their changes are reported as one Changed event, and
    /// the external handler's save hooks run with the record's save.
    /// </summary>
    internal class CorePermissionHandler : CoreDataHandlerBase, ICorePermissionHandler
    {
        public CorePermissionHandler(
            ICoreDirectPermissionHandler direct,
            ICoreForeignAccessPermissionHandler foreignAccess,
            ICoreExternalPermissionHandler external,
            ICoreDataObject coreDataObject) : base(coreDataObject)
        {
            Direct = direct;
            ForeignAccess = foreignAccess;
            External = external;

            Direct.Changed += (sender, eventArgs) => OnChanged();
            ForeignAccess.Changed += (sender, eventArgs) => OnChanged();
            External.Changed += (sender, eventArgs) => OnChanged();
        }

        public ICoreDirectPermissionHandler Direct { get; }

        public ICoreForeignAccessPermissionHandler ForeignAccess { get; }

        public ICoreExternalPermissionHandler External { get; }

        // Direct permissions exist when the record carries a permission collection.
        public bool Available => External.Available || Direct.AsPermissionCollection != null;

        public CoreDataObjectWritabilityOverride DataObjectWritabilityOverride
            => CoreDataObjectWritabilityOverride.Combine(Direct.DataObjectWritabilityOverride, External.DataObjectWritabilityOverride);

        public event EventHandler Changed;

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override Task OnBeforeSaveAsync()
        {
            return External.OnBeforeSaveAsync();
        }

        protected override Task OnAfterSaveAsync()
        {
            return External.OnAfterSaveAsync();
        }
    }
}
