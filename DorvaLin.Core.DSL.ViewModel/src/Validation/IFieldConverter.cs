using System;

namespace DorvaLin.Core.DSL.ViewModel.Validation
{
    /// <summary>
    /// Provides logic for converting between the stored value and the displayed values. Also provides validation log
    /// </summary>
    public interface IFieldConverter
    {
        /// <summary>
        /// Validates that the entered text input <paramref name="inputText" /> represents a valid value.
        /// </summary>
        bool IsValid(string inputText);

        /// <summary>
        /// Validates that the entered text input <paramref name="inputText" /> represents a valid value.
        /// Can return a corrected, but in value changed (need view depending) (<paramref name="validatedText" />) of the
        /// <paramref name="inputText" />.
        /// Possible cases:
        /// Validation fails, but a normalization of the <paramref name="inputText" /> is possible; Result:
        /// <paramref name="validatedText" /> will be set, return false
        /// Validation is ok, no adjustment required: Result:
        /// <paramref name="validatedText" /> unchanged (= <paramref name="inputText" />), return true
        /// Validation fails, no normalization is possible: Result:
        /// <paramref name="validatedText" /> unchanged (= <paramref name="inputText" />), return false
        /// </summary>
        /// <param name="inputText">Text input</param>
        /// <param name="validatedText">Contains a corrected, but in value changed (need view depending) of the input</param>
        /// <returns>True, if the text input represents a valid value, false otherwise.</returns>
        bool Validate(string inputText, out string validatedText);

        /// <summary>
        /// Converts text input to a value, that can be written in the DataObject.
        /// </summary>
        object Convert(string inputText);

        /// <summary>
        /// Converts a value to a preformatted string representation of that value.
        /// </summary>
        string ConvertToString(object value);
    }

    /// <summary>
    /// Typed form of the converter, so callers get the value type without casting.
    /// </summary>
    public interface IFieldConverter<TValueType> : IFieldConverter
    {
        /// <summary>
        /// Hides the object-returning Convert, so a call through this interface yields TValueType
        /// directly.
        /// </summary>
        new TValueType Convert(string inputText);

        /// <summary>
        /// Typed overload next to the inherited ConvertToString(object); which one runs depends on
        /// the static type of the argument.
        /// </summary>
        string ConvertToString(TValueType value);
    }
}
