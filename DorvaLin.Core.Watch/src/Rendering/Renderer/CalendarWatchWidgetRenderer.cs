/*
 * Builds the calendar page items for a watch widget from appointments. It loads the logged-in
 * user's appointments for a window running from the day before today to six days after. It then
 * groups them by calendar day and, for each day that has entries, adds one separator item followed
 * by one entry item per appointment. Each entry also needs a resolved target form, or it is
 * dropped. End times that fall exactly on midnight are treated as belonging to the previous day,
 * both when grouping and when formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Calendar;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Watch.Content.Focus;
using DorvaLin.Core.Watch.Content.PageItem;
using DorvaLin.Core.Watch.Content.PageValue;
using DorvaLin.Core.Watch.Data;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Navigation;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
	[WatchWidgetRendererFor(typeof (CalendarDefinition))]
	public class CalendarWatchWidgetRenderer : WatchWidgetRenderer<CalendarDefinition>
	{
		/// <summary>
		/// Fields loaded alongside each appointment; the title, location, time text and whole-day
		/// check all read from these. LOCATION_FIELD_NAME is a const, so using it before its
		/// declaration is fine here.
		/// </summary>
		private static readonly LorleRix.DomainEntity.FieldName[] AdditionalFields =
		{
			FieldNames.Keyword,
			FieldNames.Appointment.Start,
			FieldNames.Appointment.End,
			FieldNames.Appointment.WholeDay,
			LOCATION_FIELD_NAME
		};

		private const string LOCATION_FIELD_NAME = "GISDESCRIPTION";

		/// <summary>
		/// Inclusive offsets from today shared by loading and grouping; -1..6 gives eight days,
		/// e.g. today the 10th spans the 9th through the 16th.
		/// </summary>
		private const int DAY_OFFSET_START = -1;
		private const int DAY_OFFSET_END = 6;

		private readonly IWatchTargetFormResolver _targetFormResolver;
		private readonly IWatchDataLoader _dataLoader;
		private readonly IObjectTypeDefinitionRepository _typeDefinitionRepository;
		private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
		private readonly IWatchPageValueFactory _pageValueFactory;

		public CalendarWatchWidgetRenderer(
			IWatchTargetFormResolver targetFormResolver, IWatchDataLoader dataLoader,
			IObjectTypeDefinitionRepository typeDefinitionRepository, IDateTimeInfoProvider dateTimeInfoProvider,
			IWatchPageValueFactory pageValueFactory)
		{
			_targetFormResolver = targetFormResolver;
			_dataLoader = dataLoader;
			_typeDefinitionRepository = typeDefinitionRepository;
			_dateTimeInfoProvider = dateTimeInfoProvider;
			_pageValueFactory = pageValueFactory;
		}

		/// <summary>
		/// Yields an empty result when the appointment type definition is unavailable or the loader
		/// returns null; otherwise all work after loading is synchronous.
		/// </summary>
		public override async Task<IWatchWidgetRenderingResult> RenderAsync(IWatchRenderingContext context)
		{
			ICoreMassData massData = await LoadAppointmentsAsync();
			if (massData == null)
				return WatchWidgetRenderingResult.Empty;

			return RenderCalendarItems(context, massData);
		}

		private async Task<ICoreMassData> LoadAppointmentsAsync()
		{
			IObjectTypeDefinition objectTypeDefinition;
			if (!_typeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Appointment,
				out objectTypeDefinition))
				return null;

			DateTime start = _dateTimeInfoProvider.Today.AddDays(DAY_OFFSET_START);
			DateTime end = _dateTimeInfoProvider.Today.AddDays(DAY_OFFSET_END);
			// Restricts the load to the logged-in user's own appointments via a single system
			// entry.
			TeamFilter teamFilter = TeamFilter.CreateWithEntries(objectTypeDefinition.ObjectType.Name,
				new[]
				{
					TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.LoggedInUser)
				});
			ICoreMassData massData =
				await
					_dataLoader.LoadMassDataIntervalAsync(objectTypeDefinition.ObjectType, start, end,
						FieldNames.Appointment.Start, AdditionalFields,
						teamFilter: teamFilter);
			return massData;
		}

		private WatchWidgetRenderingResult RenderCalendarItems(IWatchRenderingContext context, ICoreMassData massData)
		{
			var result = new WatchWidgetRenderingResult();

			// Materialised once because GroupIntoDays rescans the full list for each of the eight
			// days.
			Dictionary<DateTime, IList<ICoreDataObject>> appointmentGroups = GroupIntoDays(massData.Objects.ToList());

			foreach (KeyValuePair<DateTime, IList<ICoreDataObject>> pair in appointmentGroups)
			{
				RenderCalendarSeparatorItem(result, context, pair.Key);
				foreach (ICoreDataObject dataObject in pair.Value)
				{
					RenderCalendarEntryItem(result, context, dataObject);
				}
			}

			return result;
		}

		/// <summary>
		/// Days are inserted in ascending order and never removed; days without entries get no key,
		/// so no empty separators appear. An appointment covering several days is listed under each
		/// one, e.g. 10th 22:00 to 12th 00:00 has its end corrected to 11th 23:59 and shows under
		/// the 10th and the 11th.
		/// </summary>
		private Dictionary<DateTime, IList<ICoreDataObject>> GroupIntoDays(IList<ICoreDataObject> appointments)
		{
			var result = new Dictionary<DateTime, IList<ICoreDataObject>>();
			for (int dayOffset = DAY_OFFSET_START; dayOffset <= DAY_OFFSET_END; dayOffset++)
			{
				DateTime day = _dateTimeInfoProvider.Today.AddDays(dayOffset);
				var entries = GetEntriesForDay(appointments, day).ToList();
				if (entries.Any())
				{
					result[day] = entries;
				}
			}
			return result;
		}

		private IEnumerable<ICoreDataObject> GetEntriesForDay(IList<ICoreDataObject> appointments, DateTime day)
		{
			foreach (ICoreDataObject dataObject in appointments)
			{
				DateTime? start = GetStartDay(dataObject);
				DateTime? end = GetEndDay(dataObject);
				// Appointments missing either start or end never match any day and so are never
				// rendered.
				if (start.HasValue && end.HasValue && start.Value <= day && day <= end.Value)
					yield return dataObject;
			}
		}

		private void RenderCalendarSeparatorItem(WatchWidgetRenderingResult result, IWatchRenderingContext context,
			DateTime day)
		{
			// A fresh random id is created on every render, so separator ids are not stable across
			// renders.
			string pageId = Guid.NewGuid().ToString();
			WatchPageValue title = new UnformattedWatchPageValue(day.ToUniversalTime().Ticks,
				UnformattedWatchPageValueType.LongDayWithoutYear);

			result.AddPageItem(new CalendarSeparatorWatchPageItem(pageId, title));
			// Lets the page for this day be focused when it matches today.
			context.AddPageFocusCondition(new TodayWatchPageFocusCondition(pageId, day));
		}

		private void RenderCalendarEntryItem(WatchWidgetRenderingResult result, IWatchRenderingContext context,
			ICoreDataObject dataObject)
		{
			// Without a target form the entry is skipped entirely, with no page item and no
			// navigation, though its day separator has already been added.
			WatchNavigation? navigation = GetNavigation(context.CurrentForm.InAppId, dataObject);
			if (navigation == null)
				return;

			WatchPageValue title = GetTitle(dataObject);
			WatchPageValue description = GetLocation(dataObject);
			WatchPageValue time = GetTime(dataObject);

			// The page id is derived from the target form and the record, so the item and its
			// navigation refer to the same page.
			string pageId = WatchPageIdResolver.Resolve(navigation.Value.TargetForm, dataObject);

			result.AddPageItem(new CalendarEntryWatchPageItem(pageId, title, description, time));
			result.AddNavigation(navigation.Value);
		}

		private WatchNavigation? GetNavigation(string appId, ICoreDataObject dataObject)
		{
			// Falls back to the default open-record intent when the definition configures none.
			IntentProperty intent = Definition.OpenRecordAction ?? new IntentProperty(DefaultWatchDefinitionIds.Intents.OpenRecordIntent);

			var targetForm = _targetFormResolver.Resolve(appId, intent.Id, dataObject);
			if (targetForm == null)
				return null;

			return new WatchNavigation(targetForm, dataObject);
		}

		private WatchPageValue GetTitle(ICoreDataObject dataObject)
		{
			return _pageValueFactory.CreatePageValue(dataObject[FieldNames.Keyword]);
		}

		private WatchPageValue GetLocation(ICoreDataObject dataObject)
		{
			return _pageValueFactory.CreatePageValue(dataObject[LOCATION_FIELD_NAME]);
		}

		/// <summary>
		/// Returns null if start or end is missing. Whole-day takes precedence over multi-day, and
		/// single-day is the fallback.
		/// </summary>
		private WatchPageValue GetTime(ICoreDataObject dataObject)
		{
			var start = dataObject[FieldNames.Appointment.Start].GetValue<DateTime?>();
			var end = dataObject[FieldNames.Appointment.End].GetValue<DateTime?>();

			if (start == null || end == null)
				return null;

			if (IsWholeDay(dataObject))
			{
				return GetWholeDayDescription(start.Value, end.Value);
			}
			if (IsMultipleDays(dataObject))
			{
				return GetMultipleDayDescription(start.Value, end.Value);
			}
			return GetSingleDayDescription(start.Value, end.Value);
		}

		/// <summary>
		/// Compares dates after correcting the end, e.g. whole-day 10th 00:00 to 11th 00:00 becomes
		/// 10th 23:59, a single date, so only one day plus the postfix is shown. Longer spans show
		/// a day range.
		/// </summary>
		private WatchPageValue GetWholeDayDescription(DateTime start, DateTime end)
		{
			if (start.Date == CorrectEndDate(end).Date)
			{
				return new ComplexUnformattedWatchPageValue(
					"{0} {1}",
					new UnformattedWatchPageValue(start.ToUniversalTime().Ticks, UnformattedWatchPageValueType.DayWithoutYear),
					new FormattedWatchPageValue(Strings.WholedayPostfix)
				);
			}
			return new ComplexUnformattedWatchPageValue(
				"{0} – {1} {2}",
				new UnformattedWatchPageValue(start.ToUniversalTime().Ticks, UnformattedWatchPageValueType.DayWithoutYear),
				new UnformattedWatchPageValue(CorrectEndDate(end).ToUniversalTime().Ticks, UnformattedWatchPageValueType.DayWithoutYear),
				new FormattedWatchPageValue(Strings.WholedayPostfix)
			);
        }

		/// <summary>
		/// Shows date and time at both ends, since the appointment crosses a day boundary.
		/// </summary>
		private WatchPageValue GetMultipleDayDescription(DateTime start, DateTime end)
		{
			return new ComplexUnformattedWatchPageValue(
				"{0} – {1}",
				new UnformattedWatchPageValue(start.ToUniversalTime().Ticks,
					UnformattedWatchPageValueType.DateTimeWithoutYear),
				new UnformattedWatchPageValue(end.ToUniversalTime().Ticks,
					UnformattedWatchPageValueType.DateTimeWithoutYear)
			);
		}

		private WatchPageValue GetSingleDayDescription(DateTime start, DateTime end)
		{
			return new ComplexUnformattedWatchPageValue(
				"{0} – {1}",
				new UnformattedWatchPageValue(start.ToUniversalTime().Ticks, UnformattedWatchPageValueType.Time),
				new UnformattedWatchPageValue(end.ToUniversalTime().Ticks,
					UnformattedWatchPageValueType.Time)
			);
		}

		/// <summary>
		/// Works on the corrected day parts, so 10th 20:00 to 11th 00:00 has end day 10th, is not
		/// multi-day and gets a plain time range.
		/// </summary>
		private bool IsMultipleDays(ICoreDataObject entry)
		{
			DateTime? end = GetEndDay(entry);
			DateTime? start = GetStartDay(entry);
			if (!end.HasValue || !start.HasValue)
				return false;

			return end > start;
		}

		/// <summary>
		/// A null or false whole-day flag both count as not whole-day.
		/// </summary>
		private static bool IsWholeDay(ICoreDataObject entry)
		{
			return entry[FieldNames.Appointment.WholeDay].GetValue<bool?>() == true;
		}

		private DateTime? GetStartDay(ICoreDataObject entry)
		{
			DateTime? start = entry[FieldNames.Appointment.Start].GetValue<DateTime?>();
			if (start == null)
				return null;

			return start.GetValueOrDefault().Date;
		}

		private DateTime? GetEndDay(ICoreDataObject entry)
		{
			DateTime? end = entry[FieldNames.Appointment.End].GetValue<DateTime?>();
			if (end == null)
				return null;

			return CorrectEndDate(end.Value).Date;
		}

		/// <summary>
		/// Treats an end exactly at midnight as exclusive by moving it back one minute into the
		/// previous day; any other time is returned unchanged.
		/// </summary>
		private DateTime CorrectEndDate(DateTime dateTime)
		{
			return dateTime == dateTime.Date
				? dateTime.Subtract(TimeSpan.FromMinutes(1))
				: dateTime;
		}
	}
}
