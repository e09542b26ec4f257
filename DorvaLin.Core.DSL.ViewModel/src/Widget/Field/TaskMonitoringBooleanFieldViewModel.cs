/*
 * Shows who monitors a task by turning the task's controller GUID into one of three states and
 * using that state for the caption. ApplyContext loads all users, subscribes to the controller
 * field and works out the first state. Each later change of that field recomputes the state,
 * notifies Title and re-evaluates the enabled condition. Toggling the value switches between no
 * one and the current user. OnUnload removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
	/// <summary>
	/// Monitoring boolean field for tasks
	/// </summary>
	public class TaskMonitoringBooleanFieldViewModel : BooleanFieldViewModel
	{
		private enum MonitoredBy
		{
			NoOne,
			CurrentUser,
			SomeoneElse
		}

		private readonly ISession _session;
		private readonly IPermissionOwnerRepository _permissionOwnerRepository;
		/// <summary>
		/// Starts as NoOne, the enum default, until CalculateMonitoredByValue runs.
		/// </summary>
		private MonitoredBy _monitoredBy;
		private UserObject _monitoringUser;
		private ICoreField _controlledByField;
		private IConditionToken _enabledConditionToken;
		/// <summary>
		/// Users loaded once per ApplyContext call; the SomeoneElse lookup searches only this list.
		/// </summary>
		private IList<UserObject> _allUsers;

		public TaskMonitoringBooleanFieldViewModel(ISession session,
			IPermissionOwnerRepository permissionOwnerRepository, IMainThreadDispatcher mainThreadDispatcher,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders,
			IScriptEvaluatorFactory scriptEvaluatorFactory)
			: base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
		{
			_session = session;
			_permissionOwnerRepository = permissionOwnerRepository;
		}

		public override void Initialize()
		{
			base.Initialize();
			// The token is kept so that SetMonitoredByField can re-evaluate NotMonitored whenever
			// the monitoring user changes.
			_enabledConditionToken = EnabledAggregator.AddConditionFunc((Func<bool>) NotMonitored, false);
		}

		private bool NotMonitored()
		{
			// True for NoOne and CurrentUser, and also when the controller GUID matched no loaded
			// user.
			return string.IsNullOrEmpty(_monitoringUser?.DisplayName);
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);

			// Loaded before subscribing and computing, because the SomeoneElse branch reads this
			// list.
			_allUsers = (await _permissionOwnerRepository.GetAllUsers()).ToList();
			_controlledByField = DataObject[FieldNames.Todo.ControllerGuid];
			_controlledByField.ValueChanged += ControlledByFieldValueChanged;
			CalculateMonitoredByValue();
		}

		private void ControlledByFieldValueChanged(object sender, ValueChangedEventArgs eventargs)
		{
			CalculateMonitoredByValue();
		}

		void CalculateMonitoredByValue()
		{
			var controlledByGuid = _controlledByField.GetValue<String>();
			// Cleared first so that NoOne and CurrentUser keep no user from an earlier controller
			// value.
			_monitoringUser = null;

			if (string.IsNullOrEmpty(controlledByGuid))
			{
				SetMonitoredByField(MonitoredBy.NoOne);
			}
			else if (controlledByGuid.Equals((string) _session.Owner.Guid))
			{
				SetMonitoredByField(MonitoredBy.CurrentUser);
			}
			else
			{
				// This can be null for an unknown GUID: the caption then formats with no name, and
				// NotMonitored returns true.
				_monitoringUser = _allUsers.FirstOrDefault(x => x.GGUID.Equals(controlledByGuid));
				SetMonitoredByField(MonitoredBy.SomeoneElse);
			}
		}

		private void SetMonitoredByField(MonitoredBy monitoredBy)
		{
			_monitoredBy = monitoredBy;
			OnPropertyChanged(nameof(Title));
			_enabledConditionToken.Reevaluate();
		}

		protected override string GetFieldCaption()
		{
			switch (_monitoredBy)
			{
				case MonitoredBy.NoOne:
					return Strings.TaskMonitoredByNoOneCaption;
				case MonitoredBy.CurrentUser:
					return Strings.TaskMonitoredByCurrentUserCaption;
				case MonitoredBy.SomeoneElse:
					return string.Format(Strings.TaskMonitoredBySomeoneElseCaption, _monitoringUser?.DisplayName);
				default:
					// Only reached for a value outside the three enum members.
					throw new ArgumentOutOfRangeException($"{_monitoredBy} was not handled correctly");
			}
		}

		protected override void OnValueChanged()
		{
			base.OnValueChanged();
			// A null value leaves the state as it is.
			if (!Value.HasValue) return;

			// The field is monitored by no one, but the user changed the value to true, monitoring it themselves
			if (_monitoredBy == MonitoredBy.NoOne)
			{
				if (Value.Value)
					_monitoredBy = MonitoredBy.CurrentUser;
			}

			// The user was monitoring it but changes the value to false, meaning they stop monitoring it and no one is monitoring the task
			if (_monitoredBy == MonitoredBy.CurrentUser)
			{
				// A NoOne field set to true became CurrentUser above and stays so here, because
				// only false resets it; SomeoneElse is never changed by toggling.
				if (!Value.Value)
					_monitoredBy = MonitoredBy.NoOne;
			}
		}

		public override void OnUnload()
		{
			// Null if ApplyContext never ran, so there is nothing to unsubscribe.
			if (_controlledByField != null)
				_controlledByField.ValueChanged -= ControlledByFieldValueChanged;
			base.OnUnload();
		}
	}
}
