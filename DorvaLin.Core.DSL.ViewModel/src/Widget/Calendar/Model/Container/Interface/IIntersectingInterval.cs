/*
 * A mutable time interval defined by settable start and end dates.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container.Interface
{
    public interface IIntersectingInterval
    {
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
    }
}
