/*
 * Sets defaults for a new to-do. Start and end dates depend on the format flags of each date
 * field, the priority comes from the session's general settings, and the working percent starts at
 * 0.
 */
using DorvaLin.Core.Framework.Data;
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Data.Util;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    /// <summary>
    /// Represents a initializer for a data object whose DataDefinition.ObjectType is <see cref="ObjectType.Todo"/>.
    /// </summary>
    /// <remarks>This type can be overridden to realize system specific initialization.</remarks>
    public class TodoObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        /// <summary>
        /// Protected, so that subclasses can read other session settings.
        /// </summary>
        protected readonly ISession Session;
        
        public TodoObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider, ISession session)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
            Session = session;
        }

        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            SetStartField(coreDataObject);
            SetEndField(coreDataObject);
            CheckRightAndSetValue(coreDataObject, (FieldName)"PRIORITY", Session.Settings.General.DefaultTodoPriority);
            CheckRightAndSetValue(coreDataObject, (FieldName)"WORKINGPERCENT", 0);
        }

        /// <summary>
        /// A start field that shows time as well receives today. A field flagged DateOnly receives
        /// null, so it is left without a start date.
        /// </summary>
        private void SetStartField(ICoreDataObject coreDataObject)
        {
            ICoreField startField = coreDataObject[(FieldName)"START_DT"];
            startField.CheckRightAndSetValue(!startField.Definition.DateTimeFormatOption.HasFlag(DateTimeFormatOption.DateOnly)
                ? _dateTimeInfoProvider.Today
                : default(System.DateTime?));
        }

        /// <summary>
        /// Deadline is checked first and wins, giving today. Otherwise DateOnly gives null. A field
        /// with neither flag gets midnight of the next day, through AddDays(1).Date.
        /// </summary>
        private void SetEndField(ICoreDataObject coreDataObject)
        {
            ICoreField endField = coreDataObject[(FieldName)"END_DT"];
            System.DateTime dateTime = _dateTimeInfoProvider.Today;
            endField.CheckRightAndSetValue(endField.Definition.DateTimeFormatOption.HasFlag(DateTimeFormatOption.Deadline) 
                ? dateTime
                : endField.Definition.DateTimeFormatOption.HasFlag(DateTimeFormatOption.DateOnly)
                    ? default(System.DateTime?)
                    : dateTime.AddDays(1).Date);
        }
    }
}
