/*
 * A tab's history seen read-only: its size, top frame, back and home abilities, and frame
 * enumeration. IManipulableHistoryStack adds push, pop and wholesale replacement.
 */
using System.ComponentModel;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.Framework.Layout.History
{
    public interface IHistoryStack : IBaseViewModel, INotifyPropertyChanged
    {

        // Must be read-only.
        int Size { get; }

        // Must be read-only.
        IFrame TopFrame { get; }

        bool CanNavigateBack { get; }
        bool CanNavigateToHome { get; }


        void ApplyOnFrames(System.Action<IFrame> action);
        /// <summary>
        /// With this overload, the callback can end the enumeration early through its out flag.
        /// </summary>
        void ApplyOnFrames(HistoryStackEnumerationDelegate enumerator);

    }


    public interface IManipulableHistoryStack : IHistoryStack
    {

        void Push(IFrame frame);
        IFrame Pop();

        void Replace(System.Collections.Generic.IEnumerable<IFrame> frames);

    }
}
