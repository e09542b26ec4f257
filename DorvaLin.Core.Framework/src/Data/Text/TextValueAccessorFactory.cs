/*
 * Chooses the text-value wrapper for a core field. The backend handler supplies a description
 * keyed by object type name, field name and wrapped data object. Depending on that description's
 * Formatted flag, it builds either the plain or the formatted implementation, each sharing the
 * same reader and writer.
 */
namespace DorvaLin.Core.Framework.Data.Text
{
    using Content;
    using DorvaLin.Core.Framework.Data.ValueType;
    using LorleRix.Backend.Services.Text;
    
    /// <see cref="ITextValueAccessorFactory"/>
    internal class TextValueAccessorFactory : ITextValueAccessorFactory
    {
        private readonly IBackendTextFieldHandler _backendTextFieldHandler;
        private readonly ITextFieldContentReader _textFieldContentReader;
        private readonly ITextFieldContentWriter _textFieldContentWriter;

        public TextValueAccessorFactory(
            IBackendTextFieldHandler backendTextFieldHandler,
            ITextFieldContentReader textFieldContentReader,
            ITextFieldContentWriter textFieldContentWriter)
        {
            _backendTextFieldHandler = backendTextFieldHandler;
            _textFieldContentReader = textFieldContentReader;
            _textFieldContentWriter = textFieldContentWriter;
        }

        /// <see cref="ITextValueAccessorFactory.Create"/>
        public ITextValue Create(ICoreField coreField)
        {
            var description =
                _backendTextFieldHandler.GetTextFieldDescription(
                    coreField.CoreDataObject.ObjectTypeName,
                    coreField.FieldName,
                    coreField.CoreDataObject.WrappedDataObject);

            // A field without a text description gets no wrapper, so callers must handle null.
            if (description == null)
            {
                return null;
            }

            if (!description.Formatted)
            {
                return new UnformattedTextValue(
                    _textFieldContentReader,
                    _textFieldContentWriter,
                    coreField,
                    description);
            }

            // Only descriptions with Formatted set reach this point.
            return new FormattedTextValue(
                _textFieldContentReader,
                _textFieldContentWriter,
                coreField,
                description);
        }
    }
}
