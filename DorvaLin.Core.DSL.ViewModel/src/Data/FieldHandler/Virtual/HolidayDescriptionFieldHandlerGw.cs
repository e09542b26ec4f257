/*
 * Computes the DefaultDescription of a Holiday on the GW backend as a formatted date interval
 * built from its start and end dates. StartDt and EndDt are declared as dependencies, which is
 * what makes them readable through the dependent fields when the value is computed.
 */
using System;

using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
  /// <summary>
  /// Provides the <see cref="DefaultDescription"/> for Holiday on GW.
  /// </summary>
  [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
  public class HolidayDescriptionFieldHandlerGw
      : ComputedFieldHandler<string>
  {
    private readonly IDateFormatter _dateFormatter;

    public override ObjectTypeName ObjectTypeName { get; } = ObjectTypeNames.Holiday;

    public override FieldName FieldName { get; } = FieldNames.DefaultDescription;

    public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
      FieldNames.StartDt, FieldNames.EndDt);

    public HolidayDescriptionFieldHandlerGw(IDateFormatter dateFormatter)
    {
      _dateFormatter = dateFormatter;
    }

    public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
    {
      // The field is titled with the generic description resource string.
      fieldDefinition.DisplayName = Strings.FieldTitleDescription;
    }

    #region get
    protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
    {
      DateTime? startDate = dependentFields.GetValue<DateTime?>(FieldNames.StartDt);
      DateTime? endDate = dependentFields.GetValue<DateTime?>(FieldNames.EndDt);
      // Either date may be null; both nullable values are handed to the formatter as they are,
      // with no check here.
      return _dateFormatter.FormatInterval(startDate, endDate, false, true);
    }
    #endregion
  }
}
