using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    /// <summary>
    /// Field handler which determines the icon for the todo element depending on the PRIORITY field.
    /// </summary>
    [VirtualFieldHandler]
    public class TodoIconFieldHandler : ComputedFieldHandler<string>
    {
        /// <inheritdoc />
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName)"TODO";

        /// <inheritdoc />
        public override FieldName FieldName => (FieldName)"ICON";
        
        /// <inheritdoc />
        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // The priority is upper-cased invariantly so "a" and "A" map to the same icon; the
            // null-conditional keeps a missing priority from throwing.
            var priority = dependentFields.GetValue<string>((FieldName)"PRIORITY")?.ToUpperInvariant();
            // An empty or missing priority falls back to the plain object-type icon instead of
            // building a URL with an empty suffix.
            return !string.IsNullOrEmpty(priority) ? CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, priority) : CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName);
        }

        /// <inheritdoc />
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields((FieldName)"PRIORITY");
    }
}
