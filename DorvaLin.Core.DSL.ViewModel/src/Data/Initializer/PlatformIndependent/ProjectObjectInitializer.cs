/*
 * Sets defaults for a new project: the start date is today and the project owner is the current
 * session owner's display name. Both values go through right-checked helpers.
 */
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    /// <summary>
    /// Represents a initializer for a data object whose DataDefinition.ObjectType is <see cref="ObjectType.Project"/>.
    /// </summary>
    public class ProjectObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly ISession _session;

        public ProjectObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider, ISession session)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _session = session;
        }
        /// <summary>
        /// Does not call the base method, so any defaults defined in ObjectTypeInitializerBase are
        /// not applied to projects.
        /// </summary>
        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            CheckRightAndSetValue(coreDataObject, FieldNames.Project.StartDt, _dateTimeInfoProvider.Today);
            CheckRightAndSetUserValue(coreDataObject, FieldNames.Project.ProjectOwner, _session.Owner.DisplayName);
        }
    }
}
