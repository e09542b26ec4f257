/*
 * A drawable record for a public holiday. It has no tap command, never navigates, and keeps the
 * caption it was given at construction.
 */
using System;
using System.Windows.Input;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container
{
    public class PublicHolidayDrawableRecord : DrawableRecordBase
    {
        public override ICommand TapCommand { get { return null; } }

        public override bool NavigatesOnTap { get { return false; } }

        public override string Caption { get; }

        public PublicHolidayDrawableRecord(DateTime startDate, DateTime endDate, string caption) : base(startDate, endDate)
        {
            Caption = caption;

        }
    }
}
