/*
 * Handles the two linked time-record command ids by always creating a TimeRecord object. When the
 * command starts from an appointment, it is enabled only if the appointment's start and end pass
 * the time-record validity calculation. Every other source, or no source at all, falls through to
 * the base availability check.
 */
using System;
using VelreRa.Util;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
	/// <summary>
	/// Both the toolbar command and the menu item variant resolve to this same handler.
	/// </summary>
	[HandlerForCommand(@"smartdesign.time.new_linked_timerecord")]
	[HandlerForCommand(@"smartdesign.time.menuitem_new_linked_timerecord")]
	public sealed class NewLinkedTimeRecordCommandHandler : NewLinkedCommandHandler
	{
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly ISession _session;
		private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

		public NewLinkedTimeRecordCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
		                                         IAvailabilitySet availabilitySet, IWindowManager windowManager,
		                                         IDataObjectRepository dataObjectRepository,
		                                         ICommandHandlerFactory commandHandlerFactory, ISession session,
		                                         IDateTimeInfoProvider dateTimeInfoProvider)
			: base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository, commandHandlerFactory)
		{
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_session = session;
			_dateTimeInfoProvider = dateTimeInfoProvider;
		}

		#region CommandExecutorBase implementation

		public override CommandCanExecuteState CanExecute()
		{
			ICoreDataObject sourceObject;
			// This covers a missing source object and any source that is not an Appointment.
			if (!ExecutionContext.TryGetSourceObject(out sourceObject) || sourceObject.ObjectTypeName != ObjectTypeNames.Appointment)
				return base.CanExecute();

			// Check value for time limit
			var startDate = sourceObject[FieldNames.StartDt].GetValue<DateTime?>();
			// Both dates are read as nullable values, so an appointment with no start or end is
			// still passed on to the validity check.
			var endDate = sourceObject[FieldNames.EndDt].GetValue<DateTime?>();
			// Only the first tuple element, the validity flag, is used here, with the final
			// argument fixed to true.
			var isValid = TimeRecordUtilGw.CalculateValidity(_dateTimeInfoProvider, _session, startDate, endDate, true).Item1;

			return isValid ? base.CanExecute() : CommandCanExecuteState.NotExecutable;
		}

		#endregion

		#region NewLinkedCommandHandler implementation

		protected override ObjectType ResolveObjectTypeToCreate()
		{
			ObjectType timeRecordObjectType;
			// If TimeRecord is not registered, this returns null and the creation flow gets no
			// type to create.
			if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.TimeRecord, out timeRecordObjectType))
				return null;

			return timeRecordObjectType;
		}

		#endregion
	}
}
