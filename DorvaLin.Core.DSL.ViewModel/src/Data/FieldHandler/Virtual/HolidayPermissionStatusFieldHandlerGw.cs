/*
 * Turns the numeric permission status of a GW holiday into a localized text, exposed under the
 * field name PERMISSION_STATUS.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
  /// <summary>
  /// Provides the permission status text for Holiday on GW.
  /// </summary>
  [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
  public class HolidayPermissionStatusFieldHandlerGw
      : ComputedFieldHandler<string>
  {
    protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
    {
      // A null status is treated as 0. A value of 1 yields the requested text and 2 the permitted
      // text; every other value, including 0 and null, falls back to the planned text.
      switch (dependentFields.GetValue<int?>(FieldNames.Holiday.PermissionStatus) ?? 0)
      {
        case 1:
          return Strings.HolidayPermissionStatusRequested;
        case 2:
          return Strings.HolidayPermissionStatusPermitted;
        default:
          return Strings.HolidayPermissionStatusPlanned;
      }
    }

    public override ObjectTypeName ObjectTypeName { get; } = ObjectTypeNames.Holiday;

    public override FieldName FieldName { get; } =
        (FieldName)"PERMISSION_STATUS";

    public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
        FieldNames.Holiday.PermissionStatus);
  }
}
