/*
 * Represents an all-day calendar record. It adds nothing to DrawableRecord and forwards every
 * constructor argument unchanged, so only its type sets it apart.
 */
using System;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container
{
    public sealed class AllDayDrawableRecord : DrawableRecord
    {
        public AllDayDrawableRecord(DateTime startDate, DateTime endDate, ICoreDataObject dataObject, ISession session, Action<ICoreDataObject> tapHandlerAction, Func<ICoreDataObject, bool> navigatesOnTapFunc)
            : base(startDate, endDate, dataObject, session, tapHandlerAction, navigatesOnTapFunc)
        {
        }
    }
}
