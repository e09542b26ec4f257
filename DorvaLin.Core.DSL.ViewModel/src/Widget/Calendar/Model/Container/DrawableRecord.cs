using System;
using System.Windows.Input;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container
{
    /// <summary>
    /// A calendar entry drawn for a data object (appointment, time record): its caption is the
    /// object's keyword, its owner the object's owner name; a tap hands the object to the calendar's
    /// tap handler.
    /// </summary>
    public abstract class DrawableRecord : DrawableRecordBase
    {
        private readonly Action<ICoreDataObject> _tapHandlerAction;

        private readonly Func<ICoreDataObject, bool> _navigatesOnTapFunc;

        public ICoreDataObject DataObject { get; }

        public override string Caption => DataObject?[FieldNames.Keyword]?.GetValue<string>();

        public override ObjectTypeName ObjectTypeName => DataObject?.ObjectTypeName;

        public override string OwnerName => DataObject?[(FieldName)"OWNERNAME"]?.GetValue<string>();

        public override ICommand TapCommand => new SimpleCommand(() => _tapHandlerAction?.Invoke(DataObject));

        public override bool NavigatesOnTap => _navigatesOnTapFunc != null && _navigatesOnTapFunc(DataObject);

        protected DrawableRecord(DateTime startDate, DateTime endDate, ICoreDataObject dataObject, ISession session,
            Action<ICoreDataObject> tapHandlerAction, Func<ICoreDataObject, bool> navigatesOnTapFunc)
            : base(startDate, endDate)
        {
            DataObject = dataObject;
            _tapHandlerAction = tapHandlerAction;
            _navigatesOnTapFunc = navigatesOnTapFunc;
        }
    }
}
