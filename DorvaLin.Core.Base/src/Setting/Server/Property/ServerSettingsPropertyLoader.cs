/*
 * Loads server-side property values into the session's settings object tree. On first use it
 * reflects over the settings root's properties whose types carry
 * PropertyBasedServerSettingsAttribute and builds one descriptor per member marked with
 * ServerPropertyAttribute, keeping the array in a SessionAwareLazy. LoadSettingsAsync filters
 * those descriptors by object type name and fetches their groups from the backend.
 * ApplySettingValues then recreates the settings objects, stores the raw properties in the
 * session, and routes each server property to descriptors by exact group or by a "%/" or "/%"
 * wildcard half. String values are converted to the target property type, and complex setting
 * types receive them through SetValue or AddValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelreRa.Collection;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Session;
using LorleRix.Backend;
using LorleRix.Backend.Server.Configuration;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Property;

namespace DorvaLin.Core.Base.Setting.Server.Property
{
	public class ServerSettingsPropertyLoader : IServerSettingsPropertyLoader
	{
		private static readonly ILogger Logger = LogManager.Get<ServerSettingsPropertyLoader>();

		private readonly ISession _session;
		private readonly IServerFeatureSet _serverFeatureSet;
		private readonly IBackend _backend;
		private readonly IServerConfiguration _serverConfiguration;
		/// <summary>
		/// Built once by CollectPropertyDescriptors and reused afterwards, so
		/// PopulateSettingsObjects writes SettingsObject onto these same shared descriptor
		/// instances on every load.
		/// </summary>
		private readonly SessionAwareLazy<SettingsPropertyDescriptor[]> _propertyDescriptorsLazy;

		/// <summary>
		/// SetSettingValue uses this to send values for types implementing IComplexSettingType
		/// through the complex setting interfaces instead of Convert.ChangeType.
		/// </summary>
		private readonly TypeInfo _complexSettingTypeInfo = typeof(IComplexSettingType).GetTypeInfo();

		public ServerSettingsPropertyLoader(
			ISession session,
			ISessionAwareCacheManager sessionAwareCacheManager,
			IServerFeatureSet serverFeatureSet,
			IBackend backend,
			IServerConfiguration serverConfiguration
		)
		{
			_session = session;
			_serverFeatureSet = serverFeatureSet;
			_backend = backend;
			_serverConfiguration = serverConfiguration;
			_propertyDescriptorsLazy = new SessionAwareLazy<SettingsPropertyDescriptor[]>(sessionAwareCacheManager,
				() => CollectPropertyDescriptors().ToArray());
		}

		/// <summary>
		/// Descriptors with no associated object type name pass the filter, so their groups are
		/// returned whatever names are passed.
		/// </summary>
		public IEnumerable<string> GetPropertyGroups(IEnumerable<ObjectTypeName> availableObjectTypeNames) =>
			GetPropertyDescriptors(availableObjectTypeNames).Select(propertyEntry => propertyEntry.Group).Distinct();

		public async Task LoadSettingsAsync(
			IEnumerable<ObjectTypeName> availableObjectTypeNames,
			IEnumerable<string> additionalGroups
		)
		{
			var propertyDescriptors = GetPropertyDescriptors(availableObjectTypeNames).ToArray();
			// With no matching descriptors this returns before any backend call and before the
			// settings objects are recreated, so existing values stay in place.
			if (!propertyDescriptors.Any())
				return;

			// Descriptor groups are sent as declared, including wildcard forms such as "%/Colors".
			// The additional groups are requested too and still reach session settings through
			// Settings.Set even if no descriptor matches them.
			var groups = propertyDescriptors.Select(propertyEntry => propertyEntry.Group).Concat(additionalGroups)
				.Distinct();
			var loadedProperties = await LoadPropertiesAsync(groups);
			var loadedPropertyDescriptors = propertyDescriptors;
			// A null result, from an unavailable feature or a backend error, becomes an empty
			// array, so the settings objects are still recreated with fresh defaults.
			var loadedServerProperties = loadedProperties?.Properties ?? Array.Empty<ServerProperty>();

			ApplySettingValues(loadedPropertyDescriptors, loadedServerProperties);
		}

		private IEnumerable<SettingsPropertyDescriptor> CollectPropertyDescriptors()
		{
			foreach (var propertyInfo in SettingsRootObject.GetType().GetRuntimeProperties())
			{
				var propertyAttribute = propertyInfo.PropertyType.GetTypeInfo()
					.GetCustomAttribute<PropertyBasedServerSettingsAttribute>();
				if (propertyAttribute == null)
					continue;

				foreach (var property in CollectPropertyDescriptorsFromSettingsObject(propertyInfo, propertyAttribute))
					yield return property;
			}
		}

		private IEnumerable<SettingsPropertyDescriptor> CollectPropertyDescriptorsFromSettingsObject(
			PropertyInfo settingsObjectPropertyInfo,
			PropertyBasedServerSettingsAttribute settingsObjectAttribute
		)
		{
			foreach (var propertyInfo in settingsObjectPropertyInfo.PropertyType.GetRuntimeProperties())
			{
				var propertyAttribute = propertyInfo.GetCustomAttribute<ServerPropertyAttribute>();
				if (propertyAttribute == null)
					continue;

				// A property restricted to a different backend is skipped; a property with no
				// backend restriction is always kept.
				if (propertyAttribute.BackendSpecified && propertyAttribute.Backend != _serverConfiguration.Backend)
					continue;

				var effectiveGroup = CalculateEffectiveGroup(propertyAttribute);

				yield return new SettingsPropertyDescriptor(
					(ObjectTypeName) settingsObjectAttribute.ObjectTypeName,
					settingsObjectPropertyInfo,
					propertyInfo,
					effectiveGroup,
					propertyAttribute.Key
				);
			}
		}

		private string CalculateEffectiveGroup(ServerPropertyAttribute propertyEntry)
		{
			// Example: group "Prefs/$CURRENT_USER$" with the macro flag set and an owner display
			// name "Admin" becomes "Prefs/Admin".
			string effectiveGroup = propertyEntry.Group;

			if (propertyEntry.ContainsMacro)
				effectiveGroup = effectiveGroup.Replace(@"$CURRENT_USER$", _session.Owner.DisplayName);

			return effectiveGroup;
		}

		private IEnumerable<SettingsPropertyDescriptor> GetPropertyDescriptors(
			IEnumerable<ObjectTypeName> objectTypeNames
		)
		{
			var objectTypeNameSet = new HashSet<ObjectTypeName>(objectTypeNames);

			// The filter runs over the cached array each time the result is enumerated; a
			// descriptor with no type name always passes.
			return _propertyDescriptorsLazy.Value
				.Where(propertyEntry =>
					string.IsNullOrEmpty((string) propertyEntry.AssociatedObjectTypeName) ||
					objectTypeNameSet.Contains(propertyEntry.AssociatedObjectTypeName));
		}

		private async Task<ServerProperties> LoadPropertiesAsync(IEnumerable<string> propertyGroups)
		{
			if (!_serverFeatureSet.PropertyLoading.IsAvailable)
				return null;

			try
			{
				return await _backend.LoadServerProperties(propertyGroups);
			}
			catch (BackendException e)
			{
				Logger.Warn("Error loading properties", e);
				return null;
			}
		}

		private void ApplySettingValues(
			SettingsPropertyDescriptor[] loadedPropertyDescriptors,
			ServerProperty[] serverProperties
		)
		{
			// Runs before any value is applied. Every settings object is replaced with a new
			// instance, so values from an earlier load are discarded.
			PopulateSettingsObjects();

			_session.Settings.Set(serverProperties);

			// Descriptors are split by group form, all keyed case-insensitively. Example:
			// "%/Colors" is stored under "Colors" in the right-partial set, "Layout/%" under
			// "Layout" in the left-partial set, and anything else under its full name.
			var propertyDescriptorsByCompleteGroup =
				new KeyedSet<string, SettingsPropertyDescriptor>(StringComparer.OrdinalIgnoreCase);
			var propertyDescriptorsByLeftPartialGroup =
				new KeyedSet<string, SettingsPropertyDescriptor>(StringComparer.OrdinalIgnoreCase);
			var propertyDescriptorsByRightPartialGroup =
				new KeyedSet<string, SettingsPropertyDescriptor>(StringComparer.OrdinalIgnoreCase);
			foreach (var propertyDescriptor in loadedPropertyDescriptors)
			{
				var propertyGroup = propertyDescriptor.Group;
				if (propertyGroup.StartsWith(@"%/", StringComparison.Ordinal))
					propertyDescriptorsByRightPartialGroup.Add(propertyGroup.Substring(2), propertyDescriptor);
				else if (propertyDescriptor.Group.EndsWith(@"/%", StringComparison.Ordinal))
					propertyDescriptorsByLeftPartialGroup.Add(propertyGroup.Substring(0, propertyGroup.Length - 2),
						propertyDescriptor);
				else
					propertyDescriptorsByCompleteGroup.Add(propertyGroup, propertyDescriptor);
			}

			// The first .+ is greedy, so the split falls at the last slash: "A/B/C" gives group1
			// "A/B" and group2 "C". A group without a slash does not match and its property is
			// skipped.
			var groupRegex = new Regex(@"^(?<group1>.+)\/(?<group2>.+)$",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase,
				TimeSpan.FromSeconds(5));

			foreach (var serverProperty in serverProperties)
			{
				string propertyGroup = serverProperty.Group;

				// An exact group match wins, and the wildcard lookups are only tried when no
				// descriptor declares exactly that group.
				if (propertyDescriptorsByCompleteGroup.TryGet(propertyGroup,
					out var groupPropertyDescriptorss))
				{
					ApplyCompleteGroupProperties(groupPropertyDescriptorss, serverProperty);
				}
				else
				{
					var match = groupRegex.Match(propertyGroup);
					if (match.Success)
					{
						// The left-partial set is tried first. If its prefix exists, the
						// right-partial set is not consulted, even when no key matched. Example:
						// "Layout/Main" reaches "Layout/%" descriptors with "Main" passed as the
						// other group.
						if (!ApplyPartialGroupProperties(propertyDescriptorsByLeftPartialGroup,
							match.Groups["group1"].Value, match.Groups["group2"].Value, serverProperty))
						{
							ApplyPartialGroupProperties(propertyDescriptorsByRightPartialGroup,
								match.Groups["group2"].Value,
								match.Groups["group1"].Value, serverProperty);
						}
					}
				}
			}
		}

		private void ApplyCompleteGroupProperties(
			IEnumerable<SettingsPropertyDescriptor> propertyDescriptors,
			ServerProperty serverProperty
		)
		{
			foreach (var propertyDescriptor in propertyDescriptors)
			{
				// A null key makes the descriptor take every property of the group as a key/value
				// pair. Otherwise, only the property whose key is equal, ignoring case, is
				// applied.
				if (propertyDescriptor.Key == null)
					AddSettingGroupDictionaryValue(propertyDescriptor, serverProperty.Key,
						serverProperty.Value);
				else if (string.Equals(propertyDescriptor.Key, serverProperty.Key, StringComparison.OrdinalIgnoreCase))
					SetSettingValue(propertyDescriptor, serverProperty.Value);
			}
		}

		private bool ApplyPartialGroupProperties(
			KeyedSet<string, SettingsPropertyDescriptor> anyGroupDescriptors,
			string knownGroup,
			string otherGroup,
			ServerProperty serverProperty
		)
		{
			// Returns false only when no descriptor uses this half. It returns true even when no
			// key matched, which stops the caller from trying the other side.
			if (!anyGroupDescriptors.TryGet(knownGroup, out var groupPropertyDescriptorss))
				return false;

			foreach (var propertyDescriptor in groupPropertyDescriptorss)
			{
				if (string.Equals(propertyDescriptor.Key, serverProperty.Key, StringComparison.OrdinalIgnoreCase))
					SetSettingValue(propertyDescriptor, serverProperty.Value, otherGroup);
			}

			return true;
		}

		private void PopulateSettingsObjects()
		{
			// Keyed by the settings-object property name, so all descriptors of one settings
			// object share the same new instance.
			var settingsProperties = new Dictionary<string, object>();

			foreach (var propertyDescriptor in _propertyDescriptorsLazy.Value)
			{
				if (!settingsProperties.TryGetValue(propertyDescriptor.SettingsObjectPropertyInfo.Name,
					out object settingsObject))
				{
					// Needs a public parameterless constructor; the new instance replaces whatever
					// the root property held before.
					settingsObject = Activator.CreateInstance(propertyDescriptor.SettingsObjectPropertyInfo.PropertyType);
					propertyDescriptor.SettingsObjectPropertyInfo.SetValue(SettingsRootObject, settingsObject);
					settingsProperties[propertyDescriptor.SettingsObjectPropertyInfo.Name] = settingsObject;
				}

				propertyDescriptor.SettingsObject = settingsObject;
			}
		}

		private void SetSettingValue(
			SettingsPropertyDescriptor propertyDescriptor,
			string value,
			string group = null
		)
		{
			// The descriptor keeps its previous value if PopulateSettingsObjects has not yet
			// assigned a settings object.
			if (propertyDescriptor.SettingsObject == null)
				return;

			try
			{
				var propertyType = propertyDescriptor.SettingPropertyInfo.PropertyType;
				var propertyTypeInfo = propertyType.GetTypeInfo();

				// Complex types receive the raw string and the group unchanged and handle the
				// parsing themselves.
				if (!propertyTypeInfo.IsPrimitive &&
					_complexSettingTypeInfo.IsAssignableFrom(propertyTypeInfo))
				{
					SetComplexSettingValue(propertyDescriptor, value, group);
					return;
				}

				object typedValue;

				if (propertyType == typeof(string))
				{
					typedValue = value;
				}
				else if (string.IsNullOrEmpty(value) && propertyType.IsNullable())
				{
					typedValue = null;
				}
				else
				{
					var underlyingType = propertyType.GetNonNullableType();

					if (underlyingType.GetTypeInfo().IsEnum)
					{
						// Enums are parsed through their numeric underlying type, so a numeric
						// string such as "2" converts here while a member name such as "Red"
						// throws.
						var enumUnderlyingType = Enum.GetUnderlyingType(underlyingType);
						typedValue = Convert.ChangeType(value, enumUnderlyingType, CultureInfo.InvariantCulture);
						// Only for nullable enums is the number checked with IsDefined; an
						// undefined number yields null.
						if (underlyingType != propertyType)
							typedValue = Enum.IsDefined(underlyingType, typedValue)
								? Enum.ToObject(underlyingType, typedValue)
								: null;
					}
					else if (underlyingType == typeof(decimal) || underlyingType == typeof(double) ||
						underlyingType == typeof(float))
					{
						// A comma is turned into a dot before invariant parsing, so "1,5" becomes
						// 1.5.
						typedValue = Convert.ChangeType(value?.Replace(',', '.'), underlyingType,
							CultureInfo.InvariantCulture);
					}
					else
					{
						typedValue = Convert.ChangeType(value, underlyingType, CultureInfo.InvariantCulture);
					}
				}

				propertyDescriptor.SettingPropertyInfo.SetValue(propertyDescriptor.SettingsObject, typedValue);
			}
			catch (Exception e)
			{
				Logger.Warn("Error setting setting property " + propertyDescriptor.SettingPropertyInfo.Name +
					" to \"" + value + "\"",
					e);
			}
		}

		private void SetComplexSettingValue(
			SettingsPropertyDescriptor propertyDescriptor,
			string value,
			string group
		)
		{
			// For exact group matches no group is passed, so the descriptor's own group is used.
			// For partial matches it is the other half of the server group.
			group = group ?? propertyDescriptor.Group;

			var propertyInfo = propertyDescriptor.SettingPropertyInfo;
			object settingTypeValue = propertyInfo.GetValue(propertyDescriptor.SettingsObject);

			// A value implementing neither interface, including null, is ignored.
			switch (settingTypeValue)
			{
				case IComplexSingleSettingType complexSetting:
					complexSetting.SetValue(value);
					return;
				case IComplexMultipleSettingType complexSetting:
					complexSetting.AddValue(group, value);
					return;
			}
		}

		private void AddSettingGroupDictionaryValue(SettingsPropertyDescriptor propertyDescriptor, string key,
			string value)
		{
			// Only multiple-value types accept these group entries; any other property value is
			// skipped silently.
			if (propertyDescriptor.SettingPropertyInfo.GetValue(propertyDescriptor.SettingsObject) is
				IComplexMultipleSettingType complexSetting)
			{
				complexSetting.AddValue(key, value);
			}
		}

		/// <summary>
		/// Virtual so that a subclass can point reflection and population at another object;
		/// CollectPropertyDescriptors and PopulateSettingsObjects both read it.
		/// </summary>
		protected virtual object SettingsRootObject => _session.Settings;

		/// <summary>
		/// Links one reflected setting member to its settings-object property, its owning object
		/// type name, and its effective group and key.
		/// </summary>
		private class SettingsPropertyDescriptor
		{
			public ObjectTypeName AssociatedObjectTypeName { get; }

			public PropertyInfo SettingsObjectPropertyInfo { get; }

			public PropertyInfo SettingPropertyInfo { get; }

			public string Group { get; }

			public string Key { get; }

			/// <summary>
			/// Mutable. PopulateSettingsObjects reassigns it on each load to the current
			/// settings-object instance.
			/// </summary>
			public object SettingsObject { get; set; }

			public SettingsPropertyDescriptor(
				ObjectTypeName objectTypeName,
				PropertyInfo settingsObjectPropertyInfo,
				PropertyInfo settingPropertyInfo,
				string group,
				string key
			)
			{
				AssociatedObjectTypeName = objectTypeName;
				SettingsObjectPropertyInfo = settingsObjectPropertyInfo;
				SettingPropertyInfo = settingPropertyInfo;
				Group = group;
				Key = key;
			}
		}
	}
}
