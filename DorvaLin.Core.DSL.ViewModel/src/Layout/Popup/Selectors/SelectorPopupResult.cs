/*
 * Reports how a selector popup ended: cancelled, closed through the neutral button, or with a
 * selected value.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors
{
    public class SelectorPopupResult<TValue>
    {
        /// <summary>
        /// Shared instances whose Value is default(TValue).
        /// </summary>
        public static SelectorPopupResult<TValue> Cancelled { get; } = new SelectorPopupResult<TValue>(SelectorPopupResultType.Cancelled);

        public static SelectorPopupResult<TValue> NeutralButtonSelected { get; } = new SelectorPopupResult<TValue>(SelectorPopupResultType.ButtonSelected);

        /// <summary>
        /// A new instance is created for each call, carrying the chosen value.
        /// </summary>
        public static SelectorPopupResult<TValue> Selected(TValue selectedItem)
        {
            return new SelectorPopupResult<TValue>(SelectorPopupResultType.Selected, selectedItem);
        }

        public SelectorPopupResultType Type { get; }

        public TValue Value { get; }

        internal SelectorPopupResult(SelectorPopupResultType type, TValue value = default(TValue))
        {
            Type = type;
            Value = value;
        }
    }
}
