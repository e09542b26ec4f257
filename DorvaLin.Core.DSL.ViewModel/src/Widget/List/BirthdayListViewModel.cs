/*
 * Abstract base for an embedded list of address records whose birthdays fall in a period chosen by
 * the definition's show mode. When its context item is created, it registers LoadBirthdaysAsync as
 * a pageable data source. Each page load turns the show mode into a start and end day and hands
 * them to the subclass's CreateQueryForPeriod, which builds the query string sent to the backend.
 * A connection error during loading sets a flag that switches the list message to an offline
 * notice until a later load no longer hits that error. Subclasses supply the table columns and the
 * query text, and can use the filter helpers to pull filter strings from a sibling query context
 * item.
 */
using VelreRa.Logging;
using VelreRa.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List.Custom;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget.View;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List {
	[UseAssociatedViewForAllSubclassesOf(typeof(BirthdayListViewModel))]
	public abstract class BirthdayListViewModel : CustomMassDataListWithLimitViewModel<IBirthdayListDefinition>, IEmbeddedListViewModel
	{
		private static readonly ILogger Logger = LogManager.Get<BirthdayListViewModel>();

		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IContextItemFactory _contextItemFactory;
		private readonly IBackend _backend;
		private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
		private readonly IQueryFilterSerializer _queryFilterSerializer;
		private readonly ITeamFilterSerializer _teamFilterSerializer;

		/// <summary>
		/// Two description field handlers, built in CreateCustomMassDataContextItem; the one
		/// constructed with true is used for ShowMode.All, the other for every other mode.
		/// </summary>
		private BirthdayDescriptionFieldHandler _birthdayDescriptionFieldHandlerOnlyUpcoming;
		private BirthdayDescriptionFieldHandler _birthdayDescriptionFieldHandlerIncludePast;

		/// <summary>
		/// Reset at the start of each page load and set when the backend reports no connection;
		/// read by GetBirthdayListMessage.
		/// </summary>
		private bool _serverConnectionUnavailable;

		/// <summary>
		/// Columns the subclass wants in the context item's table definition.
		/// </summary>
		protected abstract IEnumerable<FieldName> TableColumns { get; }

		protected BirthdayListViewModel(
			IMainThreadDispatcher mainThreadDispatcher,
			IDataObjectRepository dataObjectRepository,
			IImageProviders imageProviders,
			IFavorizingHandler favorizingHandler,
			ICommandDefinitionRepository commandDefinitionRepository,
			ICommandHandlerFactory commandHandlerFactory,
			IRadialMenuViewModelFactory radialMenuViewModelFactory,
			IWindowManager windowManager,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			IContextItemFactory contextItemFactory,
			IBackend backend,
			IDateTimeInfoProvider dateTimeInfoProvider,
			CommandActionButtonViewModel actionButton,
			IQueryFilterSerializer queryFilterSerializer,
			ITeamFilterSerializer teamFilterSerializer)
			: base(mainThreadDispatcher, dataObjectRepository, imageProviders, favorizingHandler, commandDefinitionRepository, commandHandlerFactory, radialMenuViewModelFactory, windowManager, actionButton)
		{
			this._objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			this._contextItemFactory = contextItemFactory;
			this._backend = backend;
			this._dateTimeInfoProvider = dateTimeInfoProvider;
			this._queryFilterSerializer = queryFilterSerializer;
			this._teamFilterSerializer = teamFilterSerializer;
		}

		public IMassDataContextItem ContextItem => CustomMassDataContextItem;

		public override MassDataMessage Message => GetBirthdayListMessage();

		private MassDataMessage GetBirthdayListMessage()
		{
			// Being offline takes precedence over whatever message the base list would show.
			if (this._serverConnectionUnavailable)
			{
				return MassDataMessage.OfflineNotSupported;
			}

			return base.Message;
		}

		/// <summary>
		/// Builds the context item backing this list, or returns null when there is no owner form
		/// or no Address object type is defined.
		/// </summary>
		protected override IMassDataContextItem CreateCustomMassDataContextItem()
		{
			if (this.OwnerForm == null)
			{
				return null;
			}

			if (!this._objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out ObjectType addressObjectType))
			{
				return null;
			}

			// Pairs the default caption with the computed birthday description field for each
			// entry's summary.
			SummaryDefinition summary = new SummaryDefinition(FieldNames.DefaultCaption, BirthdayDescriptionFieldHandler.DescriptionFieldName, null, false);
			ContextItemTableDefinition tableColumns = new ContextItemTableDefinition(this.TableColumns);

			this._birthdayDescriptionFieldHandlerOnlyUpcoming = new BirthdayDescriptionFieldHandler(this._dateTimeInfoProvider, true);
			this._birthdayDescriptionFieldHandlerIncludePast = new BirthdayDescriptionFieldHandler(this._dateTimeInfoProvider, false);

			string caption = this.GetListCaption();

			ICustomMassDataContextItem customMassDataContextItem = this._contextItemFactory.CreateCustomMassDataContextItem(
				addressObjectType,
				caption,
				summary,
				tableColumns);

			// Paging, search and field selection are delegated to LoadBirthdaysAsync for every
			// page the item requests.
			customMassDataContextItem.SetDataSources(
				sources => sources.AddPageableDataSource(this.LoadBirthdaysAsync)
			);

			// Show mode All uses the handler built with true; Today, Tomorrow, Week, Month and any
			// other mode use the one built with false.
			if (((IBirthdayListDefinition)this.Definition).ShowMode == ShowMode.All)
			{
				customMassDataContextItem.OverrideField(
					BirthdayDescriptionFieldHandler.DescriptionFieldName,
					FieldType.DateTime,
					this._birthdayDescriptionFieldHandlerOnlyUpcoming);
			}
			else
			{
				customMassDataContextItem.OverrideField(
					BirthdayDescriptionFieldHandler.DescriptionFieldName,
					FieldType.DateTime,
					this._birthdayDescriptionFieldHandlerIncludePast);
			}

			return customMassDataContextItem;
		}

		/// <summary>
		/// Loads one page of matching addresses, turning '*' in the search term into '%' before the
		/// query is built. No-connection, cancellation and backend errors do not propagate: each
		/// yields an empty page, the first also flagging offline and the others being logged.
		/// </summary>
		private async Task<IEnumerable<IDataObject>> LoadBirthdaysAsync(
			string searchTerm,
			int pageIndex,
			int entriesPerPage,
			IReadOnlyCollection<FieldName> fieldNames,
			CancellationToken? cancellationToken)
		{
			IDataObjectList addressListO = null;
			{
				// A null field list is replaced by an empty one, so the subclass never receives
				// null.
				string query = this.CreateQueryForCurrentPeriod(fieldNames ?? Array.Empty<FieldName>(), searchTerm?.Replace('*', '%'));

				// Cleared before the call, so a load that succeeds after an outage removes the
				// offline message.
				this._serverConnectionUnavailable = false;

				try
				{
					addressListO = await this._backend.Query(query, pageIndex, entriesPerPage, true, cancellationToken);
				}
				catch (NoConnectionException)
				{
					this._serverConnectionUnavailable = true;
				}
				catch (Exception exc) when (exc is TaskCanceledException || exc is BackendException)
				{
					Logger.Error($"Failed to load birthdays for {this.Definition.ShowMode}", exc);
				}
			}

			// The list is still null when the query threw one of the caught exceptions, which
			// gives an empty page.
			return addressListO?.Objects ?? Enumerable.Empty<LorleRix.DomainEntity.IDataObject>();
		}

		/// <summary>
		/// Maps the show mode to a day range starting from today; Today, and any mode not listed,
		/// keeps both start and end on today.
		/// </summary>
		private string CreateQueryForCurrentPeriod(IReadOnlyCollection<FieldName> fields, string searchTerm)
		{
			DateTime start = this._dateTimeInfoProvider.Today;
			DateTime end = start;

			switch (this.Definition.ShowMode)
			{
				case ShowMode.Tomorrow:
					start = start.AddDays(1);
					end = start;
					break;
				case ShowMode.Week:
					start = this.GetStartOfWeek(start);
					// Monday through Sunday: seven days on from Monday, minus one second, lands
					// late on Sunday, which .Date below trims to Sunday.
					end = start.AddDays(7).AddSeconds(-1);
					break;
				case ShowMode.Month:
					start = new DateTime(start.Year, start.Month, 1);
					// Example: from the 1st, one month later is the 1st of the next month, and
					// minus one second is the last day of this month, such as the 30th in a 30-day
					// month.
					end = start.AddMonths(1).AddSeconds(-1);
					break;
				case ShowMode.All:
					// From today up to the day before the same date next year.
					end = start.AddYears(1).AddSeconds(-1);
					break;
			}

			// Both ends are cut to midnight, so only the day parts are passed on.
			return this.CreateQueryForPeriod(fields, searchTerm, start.Date, end.Date);
		}

		protected abstract string CreateQueryForPeriod(IReadOnlyCollection<FieldName> fields, string searchTerm, DateTime start, DateTime end);

		/// <summary>
		/// Falls back to the generic list caption for any show mode without its own text.
		/// </summary>
		private string GetListCaption()
		{
			switch (this.Definition.ShowMode)
			{
				case ShowMode.Today:
					return DorvaLin.Core.Base.Resource.Strings.Strings.BirthdayListLeftSideCaptionToday;
				case ShowMode.Tomorrow:
					return DorvaLin.Core.Base.Resource.Strings.Strings.BirthdayListLeftSideCaptionTomorrow;
				case ShowMode.Week:
					return DorvaLin.Core.Base.Resource.Strings.Strings.BirthdayListLeftSideCaptionThisWeek;
				case ShowMode.Month:
					return DorvaLin.Core.Base.Resource.Strings.Strings.BirthdayListLeftSideCaptionThisMonth;
				case ShowMode.All:
					return DorvaLin.Core.Base.Resource.Strings.Strings.BirthdayListLeftSideCaptionAll;
				default:
					return DorvaLin.Core.Base.Resource.Strings.Strings.ListCaption;
			}
		}

		/// <summary>
		/// Returns the Date of the Monday of the week the specified start date is in.
		/// Example: 2018-03-28 was a Wednesday -> returns 2018-03-26 (Monday of the same week)
		/// </summary>
		/// <param name="start">Date of the day to get the week start from</param>
		/// <returns>Monday date of week the specified start date is in.</returns>
		private DateTime GetStartOfWeek(DateTime start)
		{
			// DayOfWeek counts Sunday as 0, so Sunday is mapped to 6 to make it the last day of a
			// Monday-based week; Monday gives 0 and stays put.
			int weekDayDiff = start.DayOfWeek == DayOfWeek.Sunday ? 6 : (int)start.DayOfWeek - 1;

			return start.AddDays(-weekDayDiff);
		}

		#region Filtering/Searching implementation

		/// <summary>
		/// Serializes the filter of the query held by the linked context item against the Address
		/// type, or returns an empty string when there is no such query or filter.
		/// </summary>
		protected string CreateFilterString()
		{
			Query query = this.GetFilterQuery();
			if (query?.Filter == null)
			{
				return string.Empty;
			}

			return this._queryFilterSerializer.Serialize(query.Filter, null, ObjectTypeNames.Address);
		}

		/// <summary>
		/// Yields "TeamFilter(type;filter)", with the type taken from the team filter if it names
		/// one and Address otherwise; returns empty when there is no team filter or it serializes
		/// to nothing.
		/// </summary>
		protected string CreateTeamFilterString()
		{
			Query query = this.GetFilterQuery();
			if (query?.TeamFilter == null)
			{
				return string.Empty;
			}

			ObjectTypeName objectType = ObjectTypeNames.Address;
			if (!string.IsNullOrEmpty(query.TeamFilter?.ObjectTypeName))
			{
				objectType = query.TeamFilter?.ObjectTypeName;
			}

			string teamFilter = this._teamFilterSerializer.Serialize(query.TeamFilter);
			if (string.IsNullOrEmpty(teamFilter))
			{
				return string.Empty;
			}

			return $"TeamFilter({objectType};{teamFilter})";
		}

		/// <summary>
		/// Takes the query from the context item named by the definition's data source, looked up
		/// in the owner form's context. Returns null if the name is empty, the form or context is
		/// missing, or no item of that name and kind exists.
		/// </summary>
		private Query GetFilterQuery()
		{
			string queryContextName = this.Definition.DataSource?.ContextItemName;
			if (string.IsNullOrEmpty(queryContextName))
			{
				return null;
			}

			if (this.OwnerForm?.Context == null || !this.OwnerForm.Context.TryGet(queryContextName, out IMassDataContextItemWithQuery massDataContextItemWithQuery))
			{
				return null;
			}

			return massDataContextItemWithQuery.Query;
		}
		#endregion

		protected override ExtendedListEntryMode GetExtendedListEntryMode()
		{
			return ((IAbstractEmbeddedListDefinition)this.Definition).ExtendedListEntryMode;
		}

		protected override IntentProperty GetExtendedListEntryAction()
		{
			return ((IAbstractEmbeddedListDefinition)this.Definition).ExtendedListEntryAction;
		}

		protected override string GetExtendedListEntryCaption()
		{
			return ((IAbstractEmbeddedListDefinition)this.Definition).ExtendedListEntryCaption;
		}

		protected override int GetMaxItemsShown()
		{
			return ((IAbstractEmbeddedListDefinition)this.Definition).MaxItemsShown;
		}

		/// <summary>
		/// Never hides this list when it is empty.
		/// </summary>
		protected override bool GetHideWhenEmpty()
		{
			return false;
		}

		protected override string GetEmptyListMessage()
		{
			return ((IAbstractEmbeddedListDefinition)this.Definition).EmptyListMessage;
		}
	}
}
