/*
 * Abstract contract for any item drawn in the calendar: its caption, the command run on tap, and
 * whether tapping navigates.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container
{
    using System;

    public abstract class DrawableItemBase
    {
        public abstract String Caption { get; }

        public abstract ICommand TapCommand { get; }

        public abstract bool NavigatesOnTap { get; }
    }
}
