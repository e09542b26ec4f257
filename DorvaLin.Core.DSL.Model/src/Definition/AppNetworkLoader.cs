/*
 * Builds one app network tree from a set of apps JSON files. Files that carry an app network have
 * their parsed trees merged, in input order, into a shared root: later non-empty ids, names and
 * selection settings replace earlier ones, and child groups with a matching id are merged instead
 * of added twice. Files without an app network contribute their standalone apps as flat items,
 * sorted and appended to the root after all explicit networks. A final recursive pass then sets
 * each item's parent group across the finished tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.InApp.Network;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public class AppNetworkLoader : ISingleDefinitionFromAppsLoader<AppNetworkDefinition>
    {
        /// <summary>
        /// Comparer that orders the fallback app items of all files without an app network as one
        /// combined list.
        /// </summary>
        private readonly AppNetworkFallbackSorter _fallbackAppItemSorter = new AppNetworkFallbackSorter();

        public AppNetworkDefinition Load(IEnumerable<CraftyAppsJson> craftyAppsJsons)
        {
            var appNetworkDefinition = new AppNetworkDefinition();
            // Splits the input using CanLoadAppNetwork into files that carry an "AppNetwork"
            // object and files that do not.
            craftyAppsJsons.Bucketize(CanLoadAppNetwork, out var appsJsonsWithAppNetwork, out var appsJsonsWithoutAppNetwork);

            foreach (var appsJsonsWithAppNetworkItem in appsJsonsWithAppNetwork)
            {
                LoadAppNetwork(appNetworkDefinition, appsJsonsWithAppNetworkItem.AppNetwork);
            }

            // Runs after the explicit networks, so fallback items always follow the root children
            // those networks produced.
            LoadFallbackAppNetwork(appNetworkDefinition, appsJsonsWithoutAppNetwork);

            // Runs last because merging moves children out of freshly parsed groups into the
            // existing groups, and fallback items are added late; nothing earlier in the load sets
            // ParentGroup.
            SetParentGroups(appNetworkDefinition);
            return appNetworkDefinition;
        }

        private bool CanLoadAppNetwork(CraftyAppsJson craftyAppsJson)
        {
            return craftyAppsJson.AppNetwork != null;
        }

        private void LoadAppNetwork(AppNetworkDefinition appNetworkDefinition, JObject appNetworkJson)
        {
            LoadAppNetworkParameters(appNetworkDefinition, appNetworkJson);
            // The parsed root is merged only when it resolves to a group. For example, a root
            // object with neither "type" nor "children" loads as an App item and is discarded,
            // although the parameters above are still applied.
            if (LoadAppNetworkItem(appNetworkJson["root"] as JObject) is AppNetworkGroupItemDefinition root)
            {
                MergeGroups(appNetworkDefinition.Root, root);
            }
        }

        private void LoadAppNetworkParameters(AppNetworkDefinition appNetworkDefinition, JObject appNetworkJson)
        {
            // A file that leaves these keys missing or empty keeps the value from earlier files;
            // see MergeStringParameter.
            appNetworkDefinition.InitialSelectionApp = MergeStringParameter(appNetworkDefinition.InitialSelectionApp, appNetworkJson.Value<string>("appForInitialSelection"));
            appNetworkDefinition.NoSelectionApp = MergeStringParameter(appNetworkDefinition.NoSelectionApp, appNetworkJson.Value<string>("noSelectionApp"));
        }

        private AppNetworkItemDefinition LoadAppNetworkItem(JObject appNetworkItemJson)
        {
            if (appNetworkItemJson == null)
            {
                return null;
            }

            // A type that matches none of these cases returns null, and callers drop the item.
            switch (GetAppNetworkItemType(appNetworkItemJson))
            {
                case AppNetworkItemType.App:
                    return LoadAppNetworkAppItem(appNetworkItemJson);
                case AppNetworkItemType.Group:
                    return LoadAppNetworkGroupItem(appNetworkItemJson);
                case AppNetworkItemType.View:
                    return LoadAppNetworkViewItem(appNetworkItemJson);
                case AppNetworkItemType.Record:
                    return LoadAppNetworkRecordItem(appNetworkItemJson);
            }

            return null;
        }

        /// <summary>
        /// An explicit "type" key, matched case-insensitively, wins. Without it, the shape decides:
        /// {"children": []} becomes Group, and {"id": "x"} becomes App.
        /// </summary>
        private static AppNetworkItemType GetAppNetworkItemType(JObject appNetworkItemJson)
        {
            if (appNetworkItemJson.TryGetValue("type", StringComparison.OrdinalIgnoreCase, out var typeToken))
            {
                // A null or unrecognised type string falls back to the enum's default value.
                return typeToken.Value<string>()?.ToEnumValue<AppNetworkItemType?>() ?? default;
            }

            if (appNetworkItemJson["children"] != null)
            {
                return AppNetworkItemType.Group;
            }

            return AppNetworkItemType.App;
        }

        private AppNetworkAppItemDefinition LoadAppNetworkAppItem(JObject appNetworkItemJson)
        {
            var appItem = new AppNetworkAppItemDefinition();
            LoadAppNetworkItemValues(appItem, appNetworkItemJson);

            return appItem;
        }

        private AppNetworkGroupItemDefinition LoadAppNetworkGroupItem(JObject appNetworkItemJson)
        {
            var groupItem = new AppNetworkGroupItemDefinition();
            LoadAppNetworkItemValues(groupItem, appNetworkItemJson);

            // A missing or non-array "children" value gives an empty child list.
            var childrenJson = appNetworkItemJson["children"] as JArray;
            var children = LoadAppNetworkGroupChildren(childrenJson);
            groupItem.Children.AddRange(children);

            // If "backgroundColor" does not parse, Color stays null.
            groupItem.Color = Color.TryParse(appNetworkItemJson.Value<string>("backgroundColor"), out var color) ? color : default(Color?);

            return groupItem;
        }

        private AppNetworkViewItemDefinition LoadAppNetworkViewItem(JObject appNetworkItemJson)
        {
            // A view without a parsable "viewGuid" is not built; the null it returns is skipped by
            // LoadAppNetworkGroupChildren.
            if (!GUID.TryParse(appNetworkItemJson.Value<string>("viewGuid"), out GUID guid)) return null;

            var appItem = new AppNetworkViewItemDefinition()
            {
                RelatedAppId = appNetworkItemJson.Value<string>("relatedAppId"),
                ViewType = (ObjectTypeName) appNetworkItemJson.Value<string>("viewType"),
                ViewScope = appNetworkItemJson.Value<string>("viewScope"),
                ViewGuid = guid
            };
            LoadAppNetworkItemValues(appItem, appNetworkItemJson);

            return appItem;
        }

        private AppNetworkRecordItemDefinition LoadAppNetworkRecordItem(JObject appNetworkItemJson)
        {
            var objectType = appNetworkItemJson.Value<string>("objectType");

            var guid = appNetworkItemJson.Value<string>("guid");
            // Both a non-empty "objectType" and a parsable "guid" are required; otherwise no
            // record item is built.
            if (string.IsNullOrEmpty(objectType) || !GUID.TryParse(guid, out GUID guidValue))
            {
                return null;
            }

            var appItem = new AppNetworkRecordItemDefinition()
            {
                RelatedAppId = appNetworkItemJson.Value<string>("relatedAppId"),
                ObjectTypeName = (ObjectTypeName) objectType,
                Guid = guidValue
            };
            LoadAppNetworkItemValues(appItem, appNetworkItemJson);

            return appItem;
        }

        private void LoadAppNetworkItemValues(AppNetworkItemDefinition appNetworkItem, JObject appNetworkItemJson)
        {
            appNetworkItem.Id = appNetworkItemJson.Value<string>("id");
            appNetworkItem.DisplayName = appNetworkItemJson.Value<string>("displayName");
            // A missing "initialSelection" counts as false.
            appNetworkItem.InitialSelection = appNetworkItemJson.Value<bool?>("initialSelection") ?? false;
        }

        /// <summary>
        /// Lazy iterator; the AddRange in LoadAppNetworkGroupItem runs it once, right away.
        /// </summary>
        private IEnumerable<AppNetworkItemDefinition> LoadAppNetworkGroupChildren(JArray appNetworkChildrenJson)
        {
            if (appNetworkChildrenJson == null)
            {
                yield break;
            }

            foreach (var appNetworkChild in appNetworkChildrenJson)
            {
                // Array entries that are not JSON objects become null here, so LoadAppNetworkItem
                // returns null and the entry is skipped.
                var currentChild = LoadAppNetworkItem(appNetworkChild as JObject);
                if (currentChild != null)
                {
                    yield return currentChild;
                }
            }
        }

        private void SetParentGroups(AppNetworkDefinition appNetworkDefinition)
        {
            var rootGroupItem = appNetworkDefinition.Root;
            SetParentGroups(rootGroupItem);
        }

        /// <summary>
        /// Walks the tree depth-first, one recursion level per nesting level of groups.
        /// </summary>
        private void SetParentGroups(AppNetworkGroupItemDefinition groupItemDefinition)
        {
            foreach (var childItem in groupItemDefinition.Children)
            {
                childItem.ParentGroup = groupItemDefinition;
                if (childItem is AppNetworkGroupItemDefinition childGroupItem)
                {
                    SetParentGroups(childGroupItem);
                }
            }
        }

        private void LoadFallbackAppNetwork(AppNetworkDefinition appNetworkDefinition, IEnumerable<CraftyAppsJson> appsJsons)
        {
            // Items from every file are sorted together, not per file. The query is lazy and is
            // run by the AddRange below.
            var fallbackAppItemsSorted = appsJsons
                .SelectMany(appsJson => CreateFallbackAppItems(appsJson.Apps))
                .OrderBy(appItem => appItem, _fallbackAppItemSorter);

            appNetworkDefinition.Root.Children.AddRange(fallbackAppItemsSorted);
        }

        private IEnumerable<AppNetworkAppItemDefinition> CreateFallbackAppItems(JArray appListJson)
        {
            foreach (var currentAppJson in appListJson)
            {
                // An app counts as standalone unless it says "standalone": false.
                var standalone = currentAppJson.Value<bool?>("standalone") ?? true;
                if (!standalone) continue;

                // Fallback items read their display text from "name", not "displayName", and carry
                // no InitialSelection.
                var item = new AppNetworkAppItemDefinition
                {
                    Id = currentAppJson.Value<string>("id"),
                    DisplayName = currentAppJson.Value<string>("name")
                };
                yield return item;
            }
        }

        /// <summary>
        /// Non-empty Id and DisplayName values from the incoming group replace the existing ones.
        /// Children are then merged recursively.
        /// </summary>
        private void MergeGroups(AppNetworkGroupItemDefinition existingGroupItem, AppNetworkGroupItemDefinition groupItemToMerge)
        {
            existingGroupItem.Id = MergeStringParameter(existingGroupItem.Id, groupItemToMerge.Id);
            existingGroupItem.DisplayName = MergeStringParameter(existingGroupItem.DisplayName, groupItemToMerge.DisplayName);

            MergeGroupChildren(existingGroupItem.Children, groupItemToMerge.Children);
        }

        private void MergeGroupChildren(List<AppNetworkItemDefinition> existingChildren, IEnumerable<AppNetworkItemDefinition> childrenToMerge)
        {
            // Only existing children of type Group are indexed, keyed by Id. ToDictionary throws
            // if two of them share an Id.
            var existingGroupDict = existingChildren
                .Where(child => child.Type == AppNetworkItemType.Group)
                .Select(child => (AppNetworkGroupItemDefinition) child)
                .ToDictionary(group => group.Id);

            // App items are always added, even with a repeated Id. Other items are added when no
            // existing group has their Id; the rest are set aside for merging.
            childrenToMerge.Bucketize(child => child.Type == AppNetworkItemType.App /* Cannot merge app item */ || !existingGroupDict.ContainsKey(child.Id), out var childrenToAdd, out var groupsWithDuplicateId);

            existingChildren.AddRange(childrenToAdd);

            // Only set-aside items that are groups get merged. A View or Record whose Id matches
            // an existing group is neither added nor merged. Example: existing [g1{A}] plus
            // incoming [g1{B}, C] gives [g1{A, B}, C].
            foreach (var groupItem in groupsWithDuplicateId)
            {
                if (groupItem is AppNetworkGroupItemDefinition groupItemDefinition && existingGroupDict.TryGetValue(groupItemDefinition.Id, out var existingGroup))
                {
                    MergeGroups(existingGroup, groupItemDefinition);
                }
            }
        }

        private string MergeStringParameter(string originalValue, string valueToMerge)
        {
            // The new value wins only when it is non-empty: ("a", "b") gives "b", and ("a", "") or
            // ("a", null) gives "a".
            return !string.IsNullOrEmpty(valueToMerge) ? valueToMerge : originalValue;
        }
    }
}
