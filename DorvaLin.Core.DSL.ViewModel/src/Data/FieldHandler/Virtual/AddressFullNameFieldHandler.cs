/*
 * Computes the read-only FULLNAME field of Address objects by joining christian name, optional
 * name prefix and name with single spaces. The attribute sets no backend.
 */
using System.Text;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AddressFullNameFieldHandler : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName => "ADDRESS";
        public override FieldName FieldName => "FULLNAME";

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            string christianName = dependentFields.GetValue<string>("CHRISTIANNAME");
            string namePrefix = dependentFields.GetValue<string>("GWNAMEPREFIX");
            string name = dependentFields.GetValue<string>("NAME");
            StringBuilder fullName = new StringBuilder();
            // The christian name is appended with a trailing space even when it is null or empty,
            // which can leave a leading space that the final Trim removes.
            fullName.Append(christianName + " ");
            // A missing prefix is skipped entirely so no double space appears between the
            // christian name and the name.
            if (!string.IsNullOrEmpty(namePrefix))
                fullName.Append(namePrefix + " ");
            fullName.Append(name);
            // Example: "Anna", null, "Berg" gives "Anna Berg"; null, "van", "Dijk" gives " van
            // Dijk", which is trimmed to "van Dijk".
            return fullName.ToString().Trim();
        }

        public override DependentDataReferences Dependencies { get; } =
            DependentDataReferences.WithFields("NAME", "CHRISTIANNAME", "GWNAMEPREFIX");
    }
}
