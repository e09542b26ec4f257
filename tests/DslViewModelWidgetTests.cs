/*
 * Tests the integer field value editor against a German device culture. A stub device gives the
 * editor de-DE number formats, so a comma is the decimal separator and a dot groups thousands.
 * Each edit runs StartEditing, then ValidateAndSet, then FinishEditing. The test then checks the
 * finish result's EditingChanged, HasNewValue and NewValue, and the text ToInputValue returns.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors;
using DorvaLin.Core.Framework.Common.Validation;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Field editing: the integer field's value editor turns the typed text into the field value.
    /// </summary>
    public class DslViewModelFieldEditingTests
    {
        private sealed class GermanDeviceCulture : IDeviceCulture
        {
            private static readonly CultureInfo Culture = CultureInfo.GetCultureInfo("de-DE");

            public string LanguageCode => "de";
            public DateTimeFormatInfo DateTimeFormat => Culture.DateTimeFormat;
            public NumberFormatInfo NumberFormat => Culture.NumberFormat;
            public object GetFormat(Type formatType) => Culture.GetFormat(formatType);
        }

        /// <summary>
        /// Device stub whose network, capability and event members answer false, the default or
        /// nothing, so the only thing it supplies is its language and the de-DE format culture.
        /// </summary>
        private sealed class GermanDevice : IDeviceInfoProvider
        {
            public string DeviceId => "test";
            public string DeviceName => "test";
            public string DeviceModel => "test";
            public DisplayResolutionClass GetDisplayResolutionScale() => DisplayResolutionClass.Normal;
            public bool IsPhoneDevice => true;
            public string DeviceLanguage => "de";
            public IDeviceCulture FormatCulture { get; } = new GermanDeviceCulture();
            public Task<bool> HasCapabilityAsync(DeviceCapability deviceCapability) => Task.FromResult(false);
            public NetworkConnectionType NetworkConnectionType => default(NetworkConnectionType);
            public bool NetworkConnectionAvailable => false;
            public bool ConnectionToTheServerAvailable => false;
            public bool IsNetworkConnectionAtLeast(NetworkConnectionType networkConnectionType) => false;
            public bool IsMobileNetworkSupported => false;
            /// <summary>
            /// The empty accessors drop every subscription, so the stub never raises either event.
            /// </summary>
            public event EventHandler<ServerConnectionStateChangedEventArgs> ServerConnectionStateChanged { add { } remove { } }
            public event EventHandler<NetworkConnectionTypeChangedEventArgs> NetworkConnectionTypeChanged { add { } remove { } }
            public void LogNetworkState() { }
        }

        /// <summary>
        /// The current-value getter returns the captured value on every call, so a finished edit
        /// never changes what the editor reads back. The third delegate always returns null.
        /// </summary>
        private static IntegerFieldValueEditor CreateEditor(int? currentValue)
        {
            return new IntegerFieldValueEditor(new GermanDevice(), () => currentValue, () => null);
        }

        [Theory]
        [InlineData("42", 42)]
        [InlineData("3,9", 3)]
        [InlineData("-3,9", -3)]
        [InlineData("1.234,5 €", 1234)]
        [InlineData("", null)]
        public void TypedTextBecomesTheNewValueInTheDeviceCulture(string typed, int? expected)
        {
            var editor = CreateEditor(7);
            editor.StartEditing();

            // While editing, every input in the theory is accepted, and the raw typed text is kept
            // as typed, with grouping dots and the currency sign.
            Assert.Equal(ValueValidationResult.Accepted, editor.ValidateAndSet(typed));
            Assert.Equal(typed, editor.ToInputValue());

            var result = editor.FinishEditing();
            Assert.True(result.EditingChanged);
            Assert.True(result.HasNewValue);
            // The decimal part is dropped toward zero: "3,9" gives 3 and "-3,9" gives -3. "1.234,5
            // €" gives 1234, and empty text gives null.
            Assert.Equal(expected, result.NewValue);
            // After finishing, the input text comes from the getter again, which still returns 7.
            Assert.Equal("7", editor.ToInputValue());
        }

        [Fact]
        public void UnconvertibleOrUntouchedTextGivesNoNewValue()
        {
            var editor = CreateEditor(null);

            // Finishing without typing anything reports neither a change nor a new value.
            editor.StartEditing();
            var untouched = editor.FinishEditing();
            Assert.False(untouched.EditingChanged);
            Assert.False(untouched.HasNewValue);

            editor.StartEditing();
            // Text that is no number counts as a change but yields no new value.
            editor.ValidateAndSet("abc");
            var notANumber = editor.FinishEditing();
            Assert.True(notANumber.EditingChanged);
            Assert.False(notANumber.HasNewValue);

            editor.StartEditing();
            // 3,000,000,000 is above Int32.MaxValue (2,147,483,647), so, like "abc", it gives no
            // new value.
            editor.ValidateAndSet("3000000000,5");
            var outOfRange = editor.FinishEditing();
            Assert.True(outOfRange.EditingChanged);
            Assert.False(outOfRange.HasNewValue);
        }
    }
}
