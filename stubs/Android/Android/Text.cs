// Stand-in for the Android host API: android.text (TextUtils.TruncateAt, InputTypes, TextChangedEventArgs) and android.view.inputmethod (ImeAction).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        TextFlagMultiLine = 131072,
        TextFlagNoSuggestions = 524288,
        TextFlagCapCharacters = 4096,
        TextFlagCapWords = 8192,
        TextFlagCapSentences = 16384,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        TextVariationUri = 16,
    }

    [Register("android/text/Editable", "", "Android.Text.IEditableInvoker")]
    public interface IEditable : Java.Lang.ICharSequence
    {
    }

    public static partial class TextUtils
    {
        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);

        public enum TruncateAt
        {
            Start = 0,
            Middle = 1,
            End = 2,
            Marquee = 3,
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
        ImeNull = 0,
    }
}
