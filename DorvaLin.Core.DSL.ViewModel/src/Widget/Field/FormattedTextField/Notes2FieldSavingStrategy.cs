/*
 * Saves a formatted note field. When the HTML body contains formatting, the content is turned into
 * a mime message and stored on the saving data object, and the object is marked dirty when that
 * message is a different instance. In every case, the field's format indicator is then reset to 0.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.HtmlNotes;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using VelreRa.Logging;
using VelreRa.Rest;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.FormattedTextField
{
  public class Notes2FieldSavingStrategy : IFormattedFieldSavingStrategy
  {
    private readonly IHtmlEvaluator _htmlEvaluator;
    private readonly IZaldetorMimeMessageTinker _zaldetorMimeMessageTinker;

    public Notes2FieldSavingStrategy(IHtmlEvaluator htmlEvaluator, IZaldetorMimeMessageTinker zaldetorMimeMessageTinker)
    {
      _htmlEvaluator               = htmlEvaluator;
      _zaldetorMimeMessageTinker        = zaldetorMimeMessageTinker;
    }

    public void Save(IFormattedFieldLoadingStrategyContext context)
    {
      if (_htmlEvaluator.ContainsHtmlFormatting(context.FormattedContent.HtmlBody))
      {
        var savingDataObject = context.SavingDataObject;
        var zaldetorMimeMessage   = _zaldetorMimeMessageTinker.TinkeringForSave(context.FormattedContent, context.FormattedContent.HtmlBody);
        // Dirtiness is decided by reference, so a new but equal instance still counts as changed.
        savingDataObject.FormattedNoteIsDirty = !ReferenceEquals(savingDataObject.FormattedNote, zaldetorMimeMessage);
        savingDataObject.FormattedNote = zaldetorMimeMessage;
      }

      ClearFormatIndicatorField(context);
    }

    private void ClearFormatIndicatorField(IFormattedFieldLoadingStrategyContext context)
    {
      // A missing context item or a missing format field skips the reset.
      var formatField = context.ContextItem?.DataObject[context.FieldDefinition.FieldName.GetFormatFieldName()];
      if (formatField == null)
      {
        return;
      }

      formatField.SetValue(0);
    }
  }
}
