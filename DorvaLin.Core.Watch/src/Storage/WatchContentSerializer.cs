/*
 * Converts watch content to and from compact JSON using Json.NET's JObject model, where the
 * content holds pages of typed items, focus conditions, page values and images. The public methods
 * come in two pairs, one for a whole content root and one for a single page. Each serialize path
 * is mirrored by a deserialize path, so key names and type strings written on one side must match
 * what the other side reads. Page items and focus conditions carry a "type" string taken from the
 * runtime class name, and the reader dispatches on it; unknown types become null and are filtered
 * out of their array. Timestamps are stored as UTC ticks and read back as local time.
 */
using System;
using System.Linq;
using VelreRa.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Watch.Content;
using DorvaLin.Core.Watch.Content.Focus;
using DorvaLin.Core.Watch.Content.PageItem;
using DorvaLin.Core.Watch.Content.PageValue;

namespace DorvaLin.Core.Watch.Storage
{
	public class WatchContentSerializer : IWatchContentSerializer
	{
		#region Fields

		private const Int32 VERSION = 1;

		#endregion

		#region Methods

		/// <summary>
		/// Parses the whole string with JObject.Parse, so malformed JSON throws before any field is
		/// read.
		/// </summary>
		public WatchContent DeserializeWatchContent(String content)
		{
			return this.DeserializeSingleWatchContent(JObject.Parse(content));
		}

		/// <summary>
		/// Reads the root written by SerializeSingleWatchContent. The four arrays pages,
		/// page_ids_to_delete, images and image_ids_to_delete must all be present:
		/// Value&lt;JArray&gt; yields null for a missing key, and the Select that follows then
		/// throws. Pages and images that deserialize to null are dropped, while the id lists are
		/// copied as given.
		/// </summary>
		private WatchContent DeserializeSingleWatchContent(JToken content)
		{
			String startPage = content.Value<String>("start_page_id");
			WatchPage[] pages = content.Value<JArray>("pages")
				.Select(this.DeserializeSingleWatchPage)
				.Where(page => page != null)
				.ToArray();
			String[] pageIdsToDelete = content.Value<JArray>("page_ids_to_delete")
				.Select(item => item.Value<String>())
				.ToArray();
			WatchImage[] images = content.Value<JArray>("images")
				.Select(this.DeserializeSingleWatchImage)
				.Where(image => image != null)
				.ToArray();
			String[] imageIdsToDelete = content.Value<JArray>("image_ids_to_delete")
				.Select(item => item.Value<String>())
				.ToArray();
			// The stored value is UTC ticks. Wrapping it as a UTC DateTime before ToLocalTime
			// restores the local time that serialization converted away. For example, 10:00 local
			// at UTC+2 is stored as the ticks of 08:00 UTC and read back as 10:00.
			Int64 ticks = content.Value<Int64>("timestamp");
			Boolean isPartial = content.Value<Boolean>("is_partial");
			return new WatchContent(startPage, pages, images, pageIdsToDelete, imageIdsToDelete, new DateTime(ticks, DateTimeKind.Utc).ToLocalTime(), isPartial);
		}

		/// <summary>
		/// Entry point for a page serialized on its own by SerializeWatchPage, without a content
		/// root around it.
		/// </summary>
		public WatchPage DeserializeWatchPage(String page)
		{
			return this.DeserializeSingleWatchPage(JObject.Parse(page));
		}

		/// <summary>
		/// Both page_items and focus_conditions must be present, for the same reason as the arrays
		/// of the content root. Items and conditions that fail to map are removed, and the rest
		/// keep their order.
		/// </summary>
		private WatchPage DeserializeSingleWatchPage(JToken page)
		{
			if (page == null)
			{
				return null;
			}
			else
			{
				IWatchPageItem[] items = page.Value<JArray>("page_items")
					.Select(this.DeserializeSinglePageItem)
					.Where(item => item != null)
					.ToArray();
				WatchPageFocusCondition[] conditions = page.Value<JArray>("focus_conditions")
					.Select(DeserializeFocusCondition)
					.Where(condition => condition != null)
					.ToArray();
				return new WatchPage(page.Value<String>("id"), page.Value<String>("hash"), items, conditions);
			}
		}

		private IWatchPageItem DeserializeSinglePageItem(JToken item)
		{
			if (item == null)
			{
				return null;
			}
			else
			{
				// The discriminator is the class name written by GetType().Name during
				// serialization, compared here against nameof. Renaming any of these classes
				// changes the expected string, so data stored under the old name falls to the
				// default branch and is dropped.
				switch (item.Value<String>("type"))
				{
				case nameof(AppWatchPageItem):
					return DeserializeAppPageItem(item);
				case nameof(RecordListWatchPageItem):
					return DeserializeRecordListPageItem(item);
				case nameof(ListMessageWatchPageItem):
					return this.DeserializeEmptyListMessagePageItem(item);
				case nameof(BlockStartWatchPageItem):
					return DeserializeBlockStartPageItem(item);
				case nameof(BlockEndWatchPageItem):
					// A block end stores no fields, so the token itself is not read.
					return DeserializeBlockEndPageItem();
				case nameof(BlockFieldWatchPageItem):
					return DeserializeBlockFieldPageItem(item);
				case nameof(FieldWatchPageItem):
					return DeserializeFieldPageItem(item);
				case nameof(CalendarSeparatorWatchPageItem):
					return DeserializeCalendarSeparatorPageItem(item);
				case nameof(CalendarEntryWatchPageItem):
					return this.DeserializeCalendarWatchPageItem(item);
				default:
					return null;
				}
			}
		}

		private static IWatchPageItem DeserializeAppPageItem(JToken jObject)
		{
			String imageId = jObject.Value<String>("image");
			String name = jObject.Value<String>("name");
			String targetPageId = jObject.Value<String>("target");
			// A missing or unparsable color falls back to Colors.InAppDefault instead of failing
			// the page. On write the color is stored with GetHex, so TryParse has to accept that
			// form for a color to survive a round trip.
			Color color = Color.TryParse(jObject.Value<String>("color"), out Color parsedColor) ? parsedColor : Colors.InAppDefault;
			return new AppWatchPageItem(imageId, name, targetPageId, color);
		}

		private static IWatchPageItem DeserializeRecordListPageItem(JToken jObject)
		{
			String imageId = jObject.Value<String>("image");
			// Nested values are optional: a missing caption or description key passes null to
			// DeserializePageValue, which returns null.
			WatchPageValue caption = DeserializePageValue(jObject.Value<JObject>("caption"));
			WatchPageValue description = DeserializePageValue(jObject.Value<JObject>("description"));
			String target = jObject.Value<String>("target");
			return new RecordListWatchPageItem(imageId, caption, description, target);
		}

		private IWatchPageItem DeserializeEmptyListMessagePageItem(JToken jObject)
		{
			String message = jObject.Value<String>("message");
			return new ListMessageWatchPageItem(message);
		}

		private static IWatchPageItem DeserializeBlockStartPageItem(JToken jObject)
		{
			String caption = jObject.Value<String>("caption");
			return new BlockStartWatchPageItem(caption);
		}

		private static IWatchPageItem DeserializeBlockEndPageItem()
		{
			return new BlockEndWatchPageItem();
		}

		private static IWatchPageItem DeserializeBlockFieldPageItem(JToken jObject)
		{
			String caption = jObject.Value<String>("caption");
			WatchPageValue value = DeserializePageValue(jObject.Value<JObject>("value"));
			return new BlockFieldWatchPageItem(caption, value);
		}

		private static IWatchPageItem DeserializeFieldPageItem(JToken jObject)
		{
			String caption = jObject.Value<String>("caption");
			WatchPageValue value = DeserializePageValue(jObject.Value<JObject>("value"));
			return new FieldWatchPageItem(caption, value);
		}

		/// <summary>
		/// The anchor is stored as a plain string, while the caption is a structured page value.
		/// </summary>
		private IWatchPageItem DeserializeCalendarSeparatorPageItem(JToken jObject)
		{
			String anchor = jObject.Value<String>("anchor");
			WatchPageValue caption = DeserializePageValue(jObject.Value<JObject>("caption"));
			return new CalendarSeparatorWatchPageItem(anchor, caption);
		}

		/// <summary>
		/// Mirrors SerializeCalendarEntryPageItem; the key "target" holds the item's TargetPageId.
		/// </summary>
		private IWatchPageItem DeserializeCalendarWatchPageItem(JToken jObject)
		{
			String target = jObject.Value<String>("target");
			WatchPageValue title = DeserializePageValue(jObject.Value<JObject>("title"));
			WatchPageValue location = DeserializePageValue(jObject.Value<JObject>("location"));
			WatchPageValue time = DeserializePageValue(jObject.Value<JObject>("time"));
			return new CalendarEntryWatchPageItem(target, title, location, time);
		}

		/// <summary>
		/// Page values use their own fixed type strings rather than class names, so renaming the
		/// value classes does not change stored data. A null token or an unknown type string yields
		/// null.
		/// </summary>
		private static WatchPageValue DeserializePageValue(JToken jObject)
		{
			if (jObject == null)
			{
				return null;
			}
			else
			{
				switch (jObject.Value<String>("type"))
				{
				case "formatted":
					return new FormattedWatchPageValue(jObject.Value<String>("display_value"));
				case "unformatted":
					// raw_value must be present, because DeserializeRawValue reads jToken.Type
					// with no null check. value_type is turned back into the enum with
					// ToEnumValue, the counterpart of the ToStringValue used on write, so the two
					// must stay inverse.
					Object rawValue = DeserializeRawValue(jObject["raw_value"]);
					String valueTypeString = jObject.Value<String>("value_type");
					return new UnformattedWatchPageValue(rawValue, valueTypeString.ToEnumValue<UnformattedWatchPageValueType>());
				case "complex_unformatted":
					String format = jObject.Value<String>("format");
					// Recurses into each nested value. Entries that come back null are dropped, so
					// the array read back can be shorter than the one written.
					WatchPageValue[] values = jObject.Value<JArray>("values")
						.Select(DeserializePageValue)
						.Where(value => value != null)
						.ToArray();
					return new ComplexUnformattedWatchPageValue(format, values);
				default:
					return null;
				}
			}
		}

		/// <summary>
		/// Restores the CLR type of the raw value from the kind of JSON token. Integers become
		/// Int64, so a stored Int32 of 5 comes back as the Int64 5. Tokens the parser recognised as
		/// dates become DateTime. Every other kind, such as a floating-point number, comes back
		/// through Value&lt;String&gt;() as its string form.
		/// </summary>
		private static Object DeserializeRawValue(JToken jToken)
		{
			switch (jToken.Type)
			{
			case JTokenType.Integer:
				return jToken.Value<Int64>();
			case JTokenType.Date:
				return jToken.Value<DateTime>();
			default:
				return jToken.Value<String>();
			}
		}

		/// <summary>
		/// The image bytes travel as Base64 under "image". A missing image key passes null to
		/// Convert.FromBase64String, which throws.
		/// </summary>
		private WatchImage DeserializeSingleWatchImage(JToken item)
		{
			if (item == null)
			{
				return null;
			}
			else
			{
				String id = item.Value<String>("id");
				String hash = item.Value<String>("hash");
				String serializedImage = item.Value<String>("image");
				return new WatchImage(id, hash, Convert.FromBase64String(serializedImage));
			}
		}

		/// <summary>
		/// Only TodayWatchPageFocusCondition is recognised; any other type string yields null,
		/// which the caller filters out. Its datetime is stored as UTC ticks and converted to local
		/// time in the same way as the content timestamp.
		/// </summary>
		private WatchPageFocusCondition DeserializeFocusCondition(JToken condition)
		{
			if (condition == null)
			{
				return null;
			}
			else if (condition.Value<String>("type") == nameof(TodayWatchPageFocusCondition))
			{
				String anchor = condition.Value<String>("anchor");
				DateTime dateTime = new DateTime(condition.Value<Int64>("datetime"), DateTimeKind.Utc).ToLocalTime();
				return new TodayWatchPageFocusCondition(anchor, dateTime);
			}
			else
			{
				return null;
			}
		}

		public String SerializeWatchContent(WatchContent content)
		{
			// Formatting.None writes the JSON without indentation or line breaks, which keeps the
			// stored string compact.
			return this.SerializeSingleWatchContent(content).ToString(Formatting.None);
		}

		/// <summary>
		/// The timestamp is converted to UTC before its Ticks are taken, so the stored number does
		/// not depend on the writer's time zone.
		/// </summary>
		private JObject SerializeSingleWatchContent(WatchContent content)
		{
			JObject root = new JObject
			{
				["version"] = VERSION,
				["start_page_id"] = content.StartPageId,
				["pages"] = new JArray(content.Pages.Select(this.SerializeSingleWatchPage).ToArray()),
				["page_ids_to_delete"] = new JArray(content.PageIdsToDelete.ToArray()),
				["images"] = new JArray(content.Images.Select(this.SerializeSingleWatchImage).ToArray()),
				["image_ids_to_delete"] = new JArray(content.ImageIdsToDelete.ToArray()),
				["timestamp"] = content.Timestamp.ToUniversalTime().Ticks,
				["is_partial"] = content.IsPartial
			};
			return root;
		}

		public String SerializeWatchPage(WatchPage page)
		{
			return this.SerializeSingleWatchPage(page).ToString(Formatting.None);
		}

		/// <summary>
		/// Items and conditions that have no serializer branch come back as null and are left out,
		/// so the written page can hold fewer items than the page in memory.
		/// </summary>
		private JObject SerializeSingleWatchPage(WatchPage page)
		{
			JObject[] items = page.PageItems
				.Select(this.SerializeSinglePageItem)
				.Where(item => item != null)
				.ToArray();
			JObject[] conditions = page.FocusConditions
				.Select(this.SerializeFocusCondition)
				.Where(condition => condition != null)
				.ToArray();
			return new JObject
			{
				["id"] = page.Id,
				["hash"] = page.Hash,
				["page_items"] = new JArray(items),
				["focus_conditions"] = new JArray(conditions)
			};
		}

		private JObject SerializeSinglePageItem(IWatchPageItem item)
		{
			// Type patterns are tested from top to bottom and the first match wins. Each branch
			// writes GetType().Name as the discriminator that DeserializeSinglePageItem matches.
			switch (item)
			{
			case AppWatchPageItem watchPageItem:
				return SerializeAppPageItem(watchPageItem);
			case RecordListWatchPageItem recordListItem:
				return SerializeRecordListPageItem(recordListItem);
			case ListMessageWatchPageItem watchPageItem:
				return this.SerializeEmptyListMessagePageItem(watchPageItem);
			case BlockStartWatchPageItem watchPageItem:
				return SerializeBlockStartPageItem(watchPageItem);
			case BlockEndWatchPageItem watchPageItem:
				return SerializeBlockEndPageItem(watchPageItem);
			case BlockFieldWatchPageItem watchPageItem:
				return SerializeBlockFieldPageItem(watchPageItem);
			case FieldWatchPageItem watchPageItem:
				return SerializeFieldPageItem(watchPageItem);
			case CalendarSeparatorWatchPageItem watchPageItem:
				return this.SerializeCalendarSeparatorPageItem(watchPageItem);
			case CalendarEntryWatchPageItem watchPageItem:
				return this.SerializeCalendarEntryPageItem(watchPageItem);

			default:
				return null;
			}
		}

		/// <summary>
		/// These key names must stay identical to the ones read in DeserializeAppPageItem.
		/// </summary>
		private static JObject SerializeAppPageItem(AppWatchPageItem watchPageItem)
		{
			return new JObject
			{
				["type"] = watchPageItem.GetType().Name,
				["name"] = watchPageItem.Name,
				["image"] = watchPageItem.ImageId,
				["target"] = watchPageItem.TargetPageId,
				["color"] = watchPageItem.Color.GetHex()
			};
		}

		private static JObject SerializeRecordListPageItem(RecordListWatchPageItem item)
		{
			return new JObject
			{
				["type"] = item.GetType().Name,
				["caption"] = SerializePageValue(item.Caption),
				["description"] = SerializePageValue(item.Description),
				["image"] = item.ImageId,
				["target"] = item.TargetPageId
			};
		}

		private JObject SerializeEmptyListMessagePageItem(ListMessageWatchPageItem watchPageItem)
		{
			return new JObject
			{
				["type"] = watchPageItem.GetType().Name,
				["message"] = watchPageItem.Message
			};
		}

		private static JObject SerializeBlockStartPageItem(BlockStartWatchPageItem watchPageItem)
		{
			return new JObject
			{
				["type"] = watchPageItem.GetType().Name,
				["caption"] = watchPageItem.Caption
			};
		}

		/// <summary>
		/// Only the type is written, because a block end has no data of its own.
		/// </summary>
		private static JObject SerializeBlockEndPageItem(BlockEndWatchPageItem watchPageItem)
		{
			return new JObject
			{
				["type"] = watchPageItem.GetType().Name
			};
		}

		private static JObject SerializeBlockFieldPageItem(BlockFieldWatchPageItem watchPageItem)
		{
			return new JObject
			{
				["type"] = watchPageItem.GetType().Name,
				["caption"] = watchPageItem.Caption,
				["value"] = SerializePageValue(watchPageItem.Value)
			};
		}

		private static JObject SerializeFieldPageItem(FieldWatchPageItem watchPageItem)
		{
			return new JObject
			{
				["type"] = watchPageItem.GetType().Name,
				["caption"] = watchPageItem.Caption,
				["value"] = SerializePageValue(watchPageItem.Value)
			};
		}

		private JObject SerializeCalendarSeparatorPageItem(CalendarSeparatorWatchPageItem item)
		{
			return new JObject
			{
				["type"] = item.GetType().Name,
				["anchor"] = item.Anchor,
				["caption"] = SerializePageValue(item.Caption)
			};
		}

		private JObject SerializeCalendarEntryPageItem(CalendarEntryWatchPageItem item)
		{
			return new JObject
			{
				["type"] = item.GetType().Name,
				["target"] = item.TargetPageId,
				["title"] = SerializePageValue(item.Title),
				["location"] = SerializePageValue(item.Location),
				["time"] = SerializePageValue(item.Time)
			};
		}

		/// <summary>
		/// A null value returns null, which the object initializers of the callers store as a JSON
		/// null under its key. The reader then sees no object there and restores null.
		/// </summary>
		private static JObject SerializePageValue(WatchPageValue watchPageValue)
		{
			switch (watchPageValue)
			{
			case null:
				return null;
			case FormattedWatchPageValue formattedWatchPageValue:
				return new JObject
				{
					["type"] = "formatted",
					["display_value"] = formattedWatchPageValue.DisplayValue
				};
			case UnformattedWatchPageValue unformattedWatchPageValue:
				return new JObject
				{
					["type"] = "unformatted",
					["raw_value"] = new JValue(unformattedWatchPageValue.RawValue),
					["value_type"] = unformattedWatchPageValue.Type.ToStringValue()
				};
			case ComplexUnformattedWatchPageValue complexUnformattedWatchPageValue:
				return new JObject
				{
					["type"] = "complex_unformatted",
					["format"] = complexUnformattedWatchPageValue.Format,
					["values"] = new JArray(complexUnformattedWatchPageValue.Values.Select(SerializePageValue).ToArray())
				};

			default:
				return null;
			}
		}

		/// <summary>
		/// The image bytes become the Base64 string that DeserializeSingleWatchImage decodes.
		/// </summary>
		private JObject SerializeSingleWatchImage(WatchImage image)
		{
			return new JObject
			{
				["id"] = image.Id,
				["hash"] = image.Hash,
				["image"] = Convert.ToBase64String(image.Image)
			};
		}

		/// <summary>
		/// Only TodayWatchPageFocusCondition has a JSON form; other conditions return null and
		/// SerializeSingleWatchPage drops them. Its DateTime is stored as UTC ticks to match the
		/// reader.
		/// </summary>
		private JObject SerializeFocusCondition(WatchPageFocusCondition condition)
		{
			switch (condition)
			{
			case TodayWatchPageFocusCondition todayWatchPageFocusCondition:
				return new JObject
				{
					["type"] = todayWatchPageFocusCondition.GetType().Name,
					["anchor"] = todayWatchPageFocusCondition.Anchor,
					["datetime"] = todayWatchPageFocusCondition.DateTime.ToUniversalTime().Ticks
				};

			default:
				return null;
			}
		}

		#endregion
	}
}
