using DorvaLin.Core.DSL.Model.Common;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// A text that is either shown as given or, when it starts with "$", looked up in the string
    /// resources.
    /// </summary>
    public class TranslationProperty : AbstractValueProperty<string>
    {
        /// <summary>
        /// The translated text for a "$" key, otherwise the text as given.
        /// </summary>
        public string TranslationValue =>
            TranslationUtils.TryGetTranslationValue(Value, out var translationValue) ? translationValue : Value;

        public TranslationProperty(string value) : base(value)
        {
        }

        public static implicit operator TranslationProperty(string value)
        {
            return new TranslationProperty(value);
        }

        /// <summary>
        /// The text to show: the translation of a "$" key, else the text; null stays null.
        /// </summary>
        public static implicit operator string(TranslationProperty property)
        {
            return property?.TranslationValue;
        }

        public override string ToString()
        {
            return TranslationValue;
        }
    }
}
