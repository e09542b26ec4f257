/*
 * Keeps a time record's charge time in step with its actual time, user, type and parent tasks
 * while the record is edited. On create it subscribes to the user, type and actual-time fields and
 * to parent changes in the project management hierarchy. It then asynchronously finds the first
 * parent task that has a resource plan linked for the record's user. Each change reloads that plan
 * or recalculates the charge time. If the selected type is marked in session settings as relevant
 * for booking, charge time becomes the actual time, capped by the plan's remaining budget unless
 * the parent task charges by effort; switching away from such a type sets it to zero. The async
 * handlers are fire-and-forget, so a recalculation uses whatever plan and task were loaded last.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using JetBrains.Annotations;
using LorleRix.Backend;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
  [CoreDataObjectListener("ITDTIME", EditingOnly = true)]
  public class TimeRecordAutoSetChargeTimeListener : CoreDataObjectListenerBase
  {
    private static readonly ILogger Logger = LogManager.Get<TimeRecordAutoSetChargeTimeListener>();

    private readonly ISession _session;
    private readonly IBackend _backend;
    private readonly IDataObjectRepository _dataObjectRepository;
    private readonly ISpecialHierarchyProvider _specialHierarchyProvider;

    private ISuggestedValue _gwsTypeSuggestedValueAccessor;
    private ICoreField _actualTimeField;
    private ICoreField _chargeTimeField;
    private ICoreField _usernameField;
    /// <summary>
    /// State shared by all handlers; _resourcePlan and _parentTask are cleared and set together in
    /// LoadRelevantResourcePlanAsync.
    /// </summary>
    private ICoreDataObject _coreDataObject;
    private ICoreHierarchicalParent[] _parentTasks;
    private IDataObject _resourcePlan;
    private ICoreDataObject _parentTask;

    /// <summary>
    /// Any non-empty external billing user blocks every automatic charge-time write.
    /// </summary>
    private bool IsBilledExternally => !string.IsNullOrEmpty(_coreDataObject[FieldNames.TimeRecord.ExternalBillingUser].GetValue<string>());

    /// <summary>
    /// A missing parent task or a null flag counts as false, so the budget cap applies.
    /// </summary>
    private bool ShouldChargeByWorkingTime => _parentTask?[FieldNames.Task.ItdByEffort].GetValue<bool?>() == true;

    public TimeRecordAutoSetChargeTimeListener(
        [NotNull] ISession session,
        IBackend backend,
        IDataObjectRepository dataObjectRepository,
        ISpecialHierarchyProvider specialHierarchyProvider)
    {
      _session = session;
      _backend = backend;
      _dataObjectRepository = dataObjectRepository;
      _specialHierarchyProvider = specialHierarchyProvider;
    }

    public override void OnCreate(ICoreDataObject coreDataObject)
    {
      _coreDataObject = coreDataObject;
      var gwsTypeField = coreDataObject[FieldNames.GwsType];
      _gwsTypeSuggestedValueAccessor = gwsTypeField.GetValue<ISuggestedValue>();
      // Without a suggested-value accessor no handler is attached, so the listener stays inactive
      // for this object.
      if (_gwsTypeSuggestedValueAccessor == null)
        return;

      _usernameField = coreDataObject[FieldNames.TimeRecord.UserName];

      _chargeTimeField = coreDataObject[FieldNames.TimeRecord.ChargeTime];

      _actualTimeField = coreDataObject[FieldNames.TimeRecord.ActualTime];

      _usernameField.ValueChanged += OnUserChanged;
      gwsTypeField.ValueChanged += OnGwsTypeFieldChanged;
      _actualTimeField.ValueChanged += OnActualTimeFieldChanged;


      // If the record is not in this hierarchy, _parentTasks stays null, no plan is ever loaded
      // and UpdateChargeTime never writes.
      if (_coreDataObject.Hierarchies.TryGetHierarchy(
              _specialHierarchyProvider.ProjectManagementHierarchyId,
              out var hierarchy))
      {
        hierarchy.ParentsChanged += OnParentsChanged;
        // The initial load only fills the plan and task; it does not recalculate the charge time.
        InitializeParentsAsync(hierarchy).Forget();
      }
    }

    private async Task InitializeParentsAsync(ICoreHierarchy hierarchy)
    {
      var parents = await hierarchy.GetParentsAsync();
      // Only parents whose object type is Task are kept; other parent types are ignored.
      _parentTasks = parents
        .Where(parent => Equals(parent.ObjectType.Name, ObjectTypeNames.Task))
        .ToArray();

      await LoadRelevantResourcePlanAsync();
    }

    private void OnParentsChanged(object sender, CoreHierarchicalParentsChangedEventArgs eventArgs)
    {
      HandleParentsChangedAsync(eventArgs.NewParents).Forget();
    }

    private async Task HandleParentsChangedAsync(ICoreHierarchicalParents newParents)
    {
      _parentTasks = newParents.Where(parent => Equals(parent.ObjectType.Name, ObjectTypeNames.Task)).ToArray();
      await LoadRelevantResourcePlanAsync();
      // Runs after the await, so it sees the plan loaded for the new parents.
      RecalculateChargeTime();
    }

    private void OnUserChanged(object sender, ValueChangedEventArgs eventArgs)
    {
      HandleUserChangedAsync().Forget();
    }

    private async Task HandleUserChangedAsync()
    {
      await LoadRelevantResourcePlanAsync();
      RecalculateChargeTime();
    }

    private async Task LoadRelevantResourcePlanAsync()
    {
      // Cleared first so an empty, failed or user-less search leaves both null, which makes
      // UpdateChargeTime do nothing.
      _resourcePlan = null;
      _parentTask = null;
      if (_parentTasks == null || !_parentTasks.Any() || string.IsNullOrEmpty(_usernameField.GetValue<string>()))
        return;

      // Parents are tried in order, and the first one with at least one linked plan wins. If
      // loading that task fails, the plan is set but _parentTask stays null, so updates remain
      // blocked.
      foreach (var parentTask in _parentTasks)
      {
        var resourcePlans = await GetLinkedResourcePlans(parentTask);
        if (resourcePlans?.Objects.Any() != true)
          continue;

        // Only the first linked plan is used, even when several match.
        _resourcePlan = resourcePlans.Objects.FirstOrDefault();

        try
        {
          _parentTask = await _dataObjectRepository.GetAsync(parentTask.ObjectType, parentTask.Guid);
        }
        catch (BackendException e)
        {
          Logger.Error("Cannot load parent task", e);
        }

        return;
      }
    }

    private async Task<IDataObjectList> GetLinkedResourcePlans(ICoreHierarchicalParent taskParent)
    {
      var username = _usernameField.GetValue<string>();
      if (string.IsNullOrEmpty(username))
        return null;

      // Keeps only linked plans whose user name equals the record's user, across all accessible
      // teams.
      var query = new Query
      {
        Filter = new StringComparisonFilter(FieldNames.ResourcePlan.ItdUserName, ComparisonOperator.Equal, username),
        TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.ResourcePlan)
      };

      try
      {
        return await _backend.GetLinkedDataObjects(
                   taskParent.ObjectType.Name,
                   taskParent.Guid,
                   ObjectTypeNames.ResourcePlan,
                   new[] { new LinkQueryDescription { Attribute = "ITDITRPTSK" } },
                   query);
      }
      catch (BackendException e)
      {
        // Backend errors become null, which the caller treats like having no linked plans.
        Logger.Error("Cannot load linked resource plans", e);
        return null;
      }
    }

    private void OnGwsTypeFieldChanged(object sender, ValueChangedEventArgs eventArgs)
    {
      // Only the first current value counts; with nothing selected the change is ignored.
      var possibleValue = _gwsTypeSuggestedValueAccessor.Values?.FirstOrDefault();

      if (possibleValue == null)
        return;

      var newIsChargeTimeRelevantForBooking = IsChargeTimeRelevantForBooking(possibleValue);
      // The old value is looked up among the possible values by its database value; a missing old
      // value counts as not relevant. Example: switching from a relevant type to a non-relevant
      // one gives new false and old true, so the charge time is set to 0. Switching between two
      // non-relevant types writes nothing.
      var oldIsChargeTimeRelevantForBooking = eventArgs?.HasOldValue == true
                                              && IsChargeTimeRelevantForBooking(
                                                  _gwsTypeSuggestedValueAccessor
                                                    .PossibleValues?.FindByDatabaseValue(eventArgs.GetOldValue<string>()));

      UpdateChargeTime(newIsChargeTimeRelevantForBooking, oldIsChargeTimeRelevantForBooking);
    }

    private void OnActualTimeFieldChanged(object sender, ValueChangedEventArgs eventArgs)
    {
      RecalculateChargeTime();
    }

    private void RecalculateChargeTime()
    {
      // Shared by the actual-time, user and parent handlers. It passes no old flag, so these paths
      // never reset the charge time to zero.
      var possibleValue = _gwsTypeSuggestedValueAccessor.Values?.FirstOrDefault();
      if (possibleValue == null)
        return;

      var isChargeTimeRelevantForBooking = IsChargeTimeRelevantForBooking(possibleValue);
      UpdateChargeTime(isChargeTimeRelevantForBooking);
    }

    private bool IsChargeTimeRelevantForBooking(IPossibleValue possibleValue)
    {
      var databaseValue = possibleValue?.GetDatabaseLanguageValue<string>();
      if (string.IsNullOrEmpty(databaseValue))
        return false;

      // Types missing from the settings map count as not relevant.
      if (!_session.Settings.TimeRecording.IsChargeTimeRelevantForBooking.TryGetValue(databaseValue, out var isChargeTimeRelevantForBooking))
        return false;

      return isChargeTimeRelevantForBooking;
    }

    private void UpdateChargeTime(bool newIsChargeTimeRelevantForBooking, bool oldIsChargeTimeRelevantForBooking = false)
    {
      // Both the plan and the parent task must be loaded before anything is written.
      if (_resourcePlan == null || _parentTask == null)
        return;

      if (IsBilledExternally)
        return;

      if (newIsChargeTimeRelevantForBooking)
        UpdateChargeTimeFromActualTime();
      else if (oldIsChargeTimeRelevantForBooking)
        _chargeTimeField.SetValue(default(double));
    }

    private void UpdateChargeTimeFromActualTime()
    {
      // An empty actual time is treated as 0.
      var actualTime = _actualTimeField.GetValue<double?>() ?? 0.0;

      double newChargeTime;

      // Example: with actual time 5 and remaining budget 3, the charge time is 3; on a task
      // charged by effort it is 5.
      if (ShouldChargeByWorkingTime)
      {
        newChargeTime = actualTime;
      }
      else
      {
        // A missing remaining budget reads as 0, which caps the charge time at 0.
        var timeBudgetRemaining = _resourcePlan.GetField<double?>(FieldNames.ResourcePlan.TimeBudgetRemaining)
                                               .GetValueOrDefault();
        newChargeTime = Math.Min(actualTime, timeBudgetRemaining);
      }

      _chargeTimeField.SetValue(newChargeTime);
    }
  }
}
