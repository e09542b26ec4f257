using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Header;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form
{
    /// <summary>
    ///     Provides extension methods to search inside an <see cref="IFormViewModel" />.
    /// </summary>
    public static class FormExtensions
    {
        /// <summary>
        ///     Return true if the form view model is a search form, false otherwise.
        /// </summary>
        /// <param name="formViewModel">The form view model.</param>
        /// <returns>True if this is a search form, false otherwise.</returns>
        public static bool IsSearchForm(this IFormViewModel formViewModel)
        {
            // Null-conditional access makes a null form or intent return false instead of
            // throwing.
            return formViewModel?.SourceIntent?.Id == "smartdesign.base.ShowSearch";
        }

        /// <summary>
        ///     Return true if the form view model is a record form, false otherwise.
        /// </summary>
        /// <param name="formViewModel">The form view model.</param>
        /// <returns>True if this is a record form, false otherwise.</returns>
        public static bool IsRecordForm(this IFormViewModel formViewModel)
        {
            var isOpenRecordIntent = formViewModel?.SourceIntent?.Id == "smartdesign.base.OpenRecord";
            var isNewRecordIntent = formViewModel?.SourceIntent?.Mode == FormState.Edit;

            // A form in New mode counts even when its intent id is not the open-record one. Either
            // way the context must also hold a primary item with a data object.
            return (isOpenRecordIntent || isNewRecordIntent) &&
                   GetDataObjectContextItemFromRecordForm(formViewModel) is IDataObjectContextItem;
        }

        /// <summary>
        ///     Return true if the form view model is a record form and matches the provided <see cref="ObjectTypeName" />, false
        ///     otherwise.
        /// </summary>
        /// <param name="formViewModel">The form view model.</param>
        /// <param name="objectTypeName">The <see cref="ObjectTypeName" />.</param>
        /// <returns>True if this is a record form that matches the provided <see cref="ObjectTypeName" />, false otherwise.</returns>
        public static bool IsRecordForm(this IFormViewModel formViewModel, ObjectTypeName objectTypeName)
        {
            // Only supported record forms can match a type name. Unlike the parameterless
            // overload, a null formViewModel is not guarded here before the extension calls.
            return formViewModel.IsSupportedRecordForm() && objectTypeName == formViewModel.GetRecordObjectTypeName();
        }

        /// <summary>
        ///     Return true if the form view model is an unsupported record form, false otherwise.
        /// </summary>
        /// <param name="formViewModel">The form view model.</param>
        /// <returns>True if this is an unsupported record form, false otherwise.</returns>
        public static bool IsUnsupportedRecordForm(this IFormViewModel formViewModel)
        {
            // Identified by the definition id, not by the intent, so it is independent of how the
            // form was opened.
            return formViewModel?.Definition?.Id == "dorvalin.internal.UnsupportedRecord";
        }

        /// <summary>
        ///     Return true if the form view model is a supported record form, false otherwise.
        /// </summary>
        /// <param name="formViewModel">The form view model.</param>
        /// <returns>True if this is a supported record form, false otherwise.</returns>
        public static bool IsSupportedRecordForm(this IFormViewModel formViewModel)
        {
            // A record form whose definition is the internal unsupported-record one is excluded,
            // even though IsRecordForm accepts it.
            return formViewModel.IsRecordForm() && !formViewModel.IsUnsupportedRecordForm();
        }

        /// <summary>
        ///     Returns the <see cref="ObjectTypeName" /> of the <see cref="ICoreDataObject" /> displayed by the record form.
        /// </summary>
        /// <param name="recordFormViewModel">The record form.</param>
        /// <returns>The <see cref="ObjectTypeName" />.</returns>
        public static ObjectTypeName GetRecordObjectTypeName(this IFormViewModel recordFormViewModel)
        {
            // Null when the form has no data object context item or its object type is missing.
            return recordFormViewModel.GetDataObjectContextItemFromRecordForm()?.ObjectType?.Name;
        }

        /// <summary>
        ///     Returns the <see cref="ICoreDataObject" /> displayed by the record form.
        /// </summary>
        /// <param name="recordFormViewModel">The record form.</param>
        /// <returns>The <see cref="ICoreDataObject" />.</returns>
        public static ICoreDataObject GetCoreDataObjectFromRecordForm(this IFormViewModel recordFormViewModel)
        {
            return recordFormViewModel.GetDataObjectContextItemFromRecordForm()?.DataObject;
        }

        /// <summary>
        ///     Returns the <see cref="IDataObjectContextItem" /> displayed by the record form.
        /// </summary>
        /// <param name="recordFormViewModel">The record form.</param>
        /// <returns>The <see cref="IContextItemWithDataObject" />.</returns>
        public static IContextItemWithDataObject GetDataObjectContextItemFromRecordForm(
            this IFormViewModel recordFormViewModel)
        {
            var item = recordFormViewModel?.Context;
            // Only the context's primary item is considered. A null form or context, or a primary
            // item of another type, gives null.
            if (item != null && item.TryGetPrimary<IContextItemWithDataObject>(out var contextItem))
            {
                return contextItem;
            }

            return null;
        }

        /// <summary>
        ///     Returns the ToolbarItemListViewModel linked to the action menu contribution point.
        /// </summary>
        /// <param name="formViewModel">The form view model.</param>
        /// <returns>The menu.</returns>
        public static ToolbarItemListViewModel GetActionMenu(this IFormViewModel formViewModel)
        {
            var header = formViewModel.Header;
            // A form without a header has no action menu, and null is returned instead of
            // searching.
            if (header == null)
            {
                return null;
            }

            // The contribution point id depends on the header type. The default header uses
            // "actionMenu", every other header uses "primaryMenu".
            var contributionPointId = header is DefaultHeaderViewModel ? "actionMenu" : "primaryMenu";
            return FindContributionPointMenu(header, contributionPointId);
        }

        #region FormExtensions.FindToolbarByPosition

        private static ToolbarItemListViewModel FindContributionPointMenu(HeaderViewModel formHeader,
            string contributionPointId)
        {
            // Only the header is searched, not the form's root widget. The first menu with that
            // contribution point id wins.
            var foundMenu = formHeader.FindWidgetByCondition(
                widget => widget is ToolbarItemListViewModel listWidget &&
                          listWidget.ContributionPointId == contributionPointId) as ToolbarItemListViewModel;
            return foundMenu;
        }

        /// <summary>
        ///     Returns the toolbar view model contained inside a form view model at a given <see cref="Alignment" />.
        /// </summary>
        /// <param name="formViewModel">The form view model</param>
        /// <param name="alignment">The <see cref="Alignment" /> of the wanted toolbar</param>
        /// <returns>The toolbar</returns>
        public static ContainerViewModel<IToolbarDefinition> FindToolbar(this IFormViewModel formViewModel,
            Alignment alignment)
        {
            // The default header exposes fixed toolbars as properties. Other headers hold toolbar
            // widgets that are found by alignment, and created if absent.
            if (formViewModel.Header is DefaultHeaderViewModel)
            {
                return FindDefaultHeaderToolbar(formViewModel, alignment);
            }

            return FindFormHeaderToolbar(formViewModel, alignment);
        }

        private static DefaultHeaderToolbarViewModel FindDefaultHeaderToolbar(IFormViewModel formViewModel,
            Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.CENTER:
                    // The cast holds because FindToolbar calls this only when Header is a
                    // DefaultHeaderViewModel.
                    return ((DefaultHeaderViewModel) formViewModel.Header).ViewToolbar;
                case Alignment.RIGHT:
                    return ((DefaultHeaderViewModel) formViewModel.Header).ActionToolbar;
                // Left, and any other alignment, has no toolbar in the default header. Callers get
                // null, and nothing is created.
                case Alignment.LEFT:
                default:
                    return null;
            }
        }

        private static ToolbarViewModel FindFormHeaderToolbar(IFormViewModel formViewModel, Alignment alignment)
        {
            var toolbar =
                formViewModel.Header.FindWidgetByCondition(widget =>
                    widget is ToolbarViewModel toolbarWidget && toolbarWidget.Alignment == alignment) as
                    ToolbarViewModel;
            if (toolbar == null)
            {
                toolbar = CreateFormHeaderToolbar(formViewModel, alignment);
                // The created toolbar is added to the header, so later calls with the same
                // alignment find it instead of creating a duplicate.
                formViewModel.Header.AddChild(toolbar);
            }

            return toolbar;
        }

        private static ToolbarViewModel CreateFormHeaderToolbar(IFormViewModel formViewModel, Alignment alignment)
        {
            // The definition carries only the alignment. This alignment is what
            // FindFormHeaderToolbar later matches on.
            var toolbarDefinition = new ToolbarDefinition
            {
                Alignment = alignment
            };
            var toolbarViewModel = new ToolbarViewModel();
            toolbarViewModel.Initialize(toolbarDefinition, formViewModel);
            // With no form context there is nothing to apply, and the toolbar is returned only
            // initialized.
            if (formViewModel.Context != null)
            {
                // The task from applying the context is discarded with Forget rather than awaited.
                // The toolbar is returned and added to the header without waiting for the context
                // to be applied.
                toolbarViewModel.ApplyContext(formViewModel.Context).Forget();
            }

            return toolbarViewModel;
        }

        #endregion

        #region FormExtensions.FindWidgetByType

        /// <summary>
        ///     Returns the widget contained inside a form view model matching the provided T type.
        /// </summary>
        /// <param name="formViewModel">The form view model to search</param>
        /// <typeparam name="T">The expected C# type of the widget to find</typeparam>
        /// <returns>The widget</returns>
        public static T FindWidgetByType<T>(this IFormViewModel formViewModel)
            where T : class, IWidgetViewModel
        {
            return formViewModel.FindWidgetByCondition(MatchesWidgetType<T>) as T;
        }

        /// <summary>
        ///     Returns the widget contained inside a widget view model matching the provided T type.
        /// </summary>
        /// <param name="widgetToStartSearch">The widget to search</param>
        /// <typeparam name="T">The expected C# type of the widget to find</typeparam>
        /// <returns>The widget</returns>
        public static T FindWidgetByType<T>(this IWidgetViewModel widgetToStartSearch)
            where T : class, IWidgetViewModel
        {
            return widgetToStartSearch.FindWidgetByCondition(MatchesWidgetType<T>) as T;
        }

        /// <summary>
        ///     Returns widgets contained inside a form view model matching the provided T type.
        /// </summary>
        /// <param name="formViewModel">The form view model to search</param>
        /// <typeparam name="T">The expected C# type of the widget to find</typeparam>
        /// <returns>The <see cref="IEnumerable{T}" />.</returns>
        public static IEnumerable<T> FindAllWidgetsByType<T>(this IFormViewModel formViewModel)
            where T : class, IWidgetViewModel
        {
            // The cast cannot fail after the type condition, and the null filter keeps the
            // sequence typed as T.
            return formViewModel.FindAllWidgetsByCondition(MatchesWidgetType<T>).Select(widget => widget as T).Where(widget => widget != null);
        }

        /// <summary>
        ///     Returns widgets contained inside a widget view model matching the provided T type.
        /// </summary>
        /// <param name="widgetToStartSearch">The widget to search</param>
        /// <typeparam name="T">The expected C# type of the widget to find</typeparam>
        /// <returns>The <see cref="IEnumerable{T}" />.</returns>
        public static IEnumerable<T> FindAllWidgetsByType<T>(this IWidgetViewModel widgetToStartSearch)
            where T : class, IWidgetViewModel
        {
            return widgetToStartSearch.FindAllWidgetsByCondition(MatchesWidgetType<T>).Select(widget => widget as T).Where(widget => widget != null);
        }

        private static bool MatchesWidgetType<T>(IWidgetViewModel widget)
        {
            return widget is T;
        }

        #endregion

        #region FormExtensions.FindWidgetByName

        /// <summary>
        ///     Returns the widget contained inside a form view model matching the provided name.
        /// </summary>
        /// <param name="formViewModel">The form view model to search</param>
        /// <param name="widgetName">The wanted widget name</param>
        /// <returns>The widget</returns>
        public static IWidgetViewModel FindWidgetByName(this IFormViewModel formViewModel, string widgetName)
        {
            // A null or empty name returns null without walking the tree. Otherwise widgets with a
            // null name never match, because the comparison calls Equals on the requested name.
            if (string.IsNullOrEmpty(widgetName))
            {
                return null;
            }

            // string.Equals is ordinal and case-sensitive, and the first widget in
            // header-then-root order wins.
            return formViewModel.FindWidgetByCondition(widget => widgetName.Equals(widget.Name));
        }

        /// <summary>
        ///     Returns the widget contained inside a form view model matching the provided name and with the provided T type.
        /// </summary>
        /// <param name="formViewModel">The form view model to search</param>
        /// <param name="widgetName">The wanted widget name</param>
        /// <typeparam name="T">The expected C# type of the widget to find</typeparam>
        /// <returns>The widget</returns>
        public static T FindWidgetByName<T>(this IFormViewModel formViewModel, string widgetName)
            where T : class, IWidgetViewModel
        {
            // A widget that matches the name but not T yields null. The search does not continue
            // to a later widget of type T.
            return FindWidgetByName(formViewModel, widgetName) as T;
        }

        /// <summary>
        ///     Returns the widget contained inside a widget view model matching the provided name.
        /// </summary>
        /// <param name="widgetToStartSearch">The widget view model to search</param>
        /// <param name="widgetName">The wanted widget name</param>
        /// <returns>The widget</returns>
        public static IWidgetViewModel FindWidgetByName(this IWidgetViewModel widgetToStartSearch, string widgetName)
        {
            // Same rule as the form overload: a null or empty name never searches.
            if (string.IsNullOrEmpty(widgetName))
            {
                return null;
            }

            return widgetToStartSearch.FindWidgetByCondition(widget => widgetName.Equals(widget.Name));
        }

        #endregion

        #region FormExtensions.FindWidgetByCondition

        /// <summary>
        ///     Returns the widget contained inside a form view model matching the provided condition or null.
        /// </summary>
        /// <param name="formViewModel">The form view model to search</param>
        /// <param name="condition">A condition that must return True or False</param>
        /// <param name="containerCondition">An optional condition that is used to filter containers while searching</param>
        /// <returns>The widget or null</returns>
        public static IWidgetViewModel FindWidgetByCondition(this IFormViewModel formViewModel,
            Func<IWidgetViewModel, bool> condition, Func<IWidgetViewModel, bool> containerCondition = null)
        {
            // The result is captured through the closure. It stays null when no widget matches.
            IWidgetViewModel foundWidget = null;
            formViewModel.ApplyActionToFirstMatchingWidget(condition, containerCondition,
                widget => { foundWidget = widget; });
            return foundWidget;
        }

        /// <summary>
        ///     Returns the widget contained inside a widget view model matching the provided condition or null.
        /// </summary>
        /// <param name="widgetToStartSearch">The form view model to search</param>
        /// <param name="condition">A condition that must return True or False</param>
        /// <param name="containerCondition">An optional condition that is used to filter containers while searching</param>
        /// <returns>The widget</returns>
        public static IWidgetViewModel FindWidgetByCondition(this IWidgetViewModel widgetToStartSearch,
            Func<IWidgetViewModel, bool> condition, Func<IWidgetViewModel, bool> containerCondition = null)
        {
            IWidgetViewModel foundWidget = null;
            widgetToStartSearch.ApplyActionToFirstMatchingWidget(condition, containerCondition,
                widget => { foundWidget = widget; });
            return foundWidget;
        }

        /// <summary>
        ///     Returns the widgets contained inside a form view model matching the provided condition.
        /// </summary>
        /// <param name="formViewModel">The form view model to search</param>
        /// <param name="condition">A condition that must return True or False</param>
        /// <param name="containerCondition">An optional condition that is used to filter containers while searching</param>
        /// <returns>The list of widgets</returns>
        public static IEnumerable<IWidgetViewModel> FindAllWidgetsByCondition(this IFormViewModel formViewModel,
            Func<IWidgetViewModel, bool> condition,
            Func<IWidgetViewModel, bool> containerCondition = null)
        {
            // A list is filled eagerly, so the result is a snapshot taken at call time, in
            // header-then-root, parent-before-children order.
            var foundWidgets = new List<IWidgetViewModel>();
            formViewModel.ApplyActionToAllMatchingWidgets(condition, containerCondition,
                widget => { foundWidgets.Add(widget); });
            return foundWidgets;
        }

        /// <summary>
        ///     Returns the widgets contained inside a widget view model matching the provided condition.
        /// </summary>
        /// <param name="widgetToStartSearch">The widget to search</param>
        /// <param name="condition">A condition that must return True or False</param>
        /// <param name="containerCondition">An optional condition that is used to filter containers while searching</param>
        /// <returns>The widgets</returns>
        public static IEnumerable<IWidgetViewModel> FindAllWidgetsByCondition(this IWidgetViewModel widgetToStartSearch,
            Func<IWidgetViewModel, bool> condition, Func<IWidgetViewModel, bool> containerCondition = null)
        {
            var foundWidgets = new List<IWidgetViewModel>();
            widgetToStartSearch.ApplyActionToAllMatchingWidgets(condition, containerCondition,
                widget => { foundWidgets.Add(widget); });
            return foundWidgets;
        }

        #endregion

        #region FormExtensions.AddWidget

        /// <summary>
        ///     Adds a new widget just before the first parent container widget found which widget type equals type T.
        ///     Example: For a T type equals to <see cref="ToolbarItemTabViewModel" />, if a
        ///     <see cref="ToolbarItemTabViewModel" /> is found in the form, the provided widget will be added just before it.
        /// </summary>
        /// <param name="formViewModel">The form view model</param>
        /// <param name="widgetToAdd">The new widget to add in the form view model tree</param>
        /// <typeparam name="T">The C# type of the widget that will be checked while searching. See example.</typeparam>
        /// <returns></returns>
        public static bool AddWidgetBeforeWidgetOfType<T>(this IFormViewModel formViewModel,
            WidgetViewModel widgetToAdd)
        {
            // The neighbouring widget is ignored. Only its parent and index are used to place the
            // new widget.
            bool InsertWidget(IWidgetViewModel neighbourWidget, IChildOwnerWidgetViewModel parentWidget,
                int positionInParent)
            {
                // The new widget takes the matched widget's index, which pushes the matched widget
                // one place later.
                return InsertWidgetAtPosition(widgetToAdd, parentWidget, positionInParent);
            }

            return ApplyActionToMatchingWidgetInForm(formViewModel,
                MatchesWidgetType<T>,
                null,
                InsertWidget);
        }

        /// <summary>
        ///     Adds a new widget just after the first parent container widget found which widget type equals type T.
        ///     Example: For a T type equals to <see cref="ToolbarViewModel" />, if a
        ///     <see cref="ToolbarViewModel" /> is found in the form, the provided widget will be added just after it.
        /// </summary>
        /// <param name="formViewModel">The form view model</param>
        /// <param name="widgetToAdd">The new widget to add in the form view model tree</param>
        /// <typeparam name="T">The C# type of the widget that will be checked while searching. See example.</typeparam>
        /// <returns></returns>
        public static bool AddWidgetAfterWidgetOfType<T>(this IFormViewModel formViewModel, WidgetViewModel widgetToAdd)
        {
            bool InsertWidget(IWidgetViewModel neighbourWidget, IChildOwnerWidgetViewModel parentWidget,
                int positionInParent)
            {
                // Adding 1 places the new widget right after the matched one. For example, a match
                // at index 2 inserts at index 3, and the match keeps index 2.
                return InsertWidgetAtPosition(widgetToAdd, parentWidget, positionInParent + 1);
            }

            return ApplyActionToMatchingWidgetInForm(formViewModel,
                MatchesWidgetType<T>,
                null,
                InsertWidget);
        }

        private static bool InsertWidgetAtPosition(WidgetViewModel widgetToAdd, IChildOwnerWidgetViewModel parentWidget,
            int insertPosition)
        {
            // Only IContainerViewModel parents accept children. Any other owner, or a null parent
            // for the search root, makes the insert report false, and the search goes on.
            if (!(parentWidget is IContainerViewModel parentContainer))
            {
                return false;
            }

            parentContainer.AddChild(widgetToAdd, insertPosition);
            return true;
        }

        #endregion

        #region FormExtensions.RemoveMatchingWidget

        /// <summary>
        ///     Remove the first matching widget from the form view model tree.
        /// </summary>
        /// <param name="formViewModel">The form view model</param>
        /// <param name="condition">A condition that must return True or False</param>
        /// <param name="containerCondition">An optional condition that is used to filter containers while searching</param>
        public static void RemoveMatchingWidget(this IFormViewModel formViewModel,
            Func<IWidgetViewModel, bool> condition, Func<IWidgetViewModel, bool> containerCondition = null)
        {
            // Only the first match is removed. Use the all-matches traversal and remove separately
            // if more are needed.
            formViewModel.ApplyActionToMatchingWidgetInForm(condition, containerCondition, RemoveWidgetFromContainer);
        }

        /// <summary>
        ///     Remove the first matching widget inside the widget tree.
        /// </summary>
        /// <param name="widgetToStartSearch">The widget to search to remove</param>
        /// <param name="condition">A condition that must return True or False</param>
        /// <param name="containerCondition">An optional condition that is used to filter containers while searching</param>
        public static void RemoveMatchingWidget(this IWidgetViewModel widgetToStartSearch,
            Func<IWidgetViewModel, bool> condition, Func<IWidgetViewModel, bool> containerCondition = null)
        {
            widgetToStartSearch.ApplyActionToMatchingWidgetInWidget(condition, containerCondition,
                RemoveWidgetFromContainer);
        }

        private static bool RemoveWidgetFromContainer(IWidgetViewModel widgetViewModel,
            IChildOwnerWidgetViewModel parentWidget, int positionInParent)
        {
            // As with insertion, removal needs an IContainerViewModel parent. A match at the
            // search root cannot be removed.
            if (!(parentWidget is IContainerViewModel parentContainer))
            {
                return false;
            }

            // Removal is by index, not by reference. It relies on the position computed during the
            // same walk, before anything else changes the children.
            parentContainer.RemoveChildAt(positionInParent);
            return true;
        }

        #endregion

        #region Generic methods

        /// <summary>
        ///     Applies an action on the first form matching widget if found inside a form view model.
        /// </summary>
        /// <param name="formViewModel">The form view model search</param>
        /// <param name="condition">A condition that must return True or False</param>
        /// <param name="containerCondition">An optional condition that is used to filter containers while searching</param>
        /// <param name="action">THe action to execute on result</param>
        public static bool ApplyActionToFirstMatchingWidget(this IFormViewModel formViewModel,
            Func<IWidgetViewModel, bool> condition,
            Func<IWidgetViewModel, bool> containerCondition,
            Action<IWidgetViewModel> action)
        {
            return formViewModel.ApplyActionToMatchingWidgetInForm(condition, containerCondition,
                CreateWidgetAction(action));
        }

        /// <summary>
        ///     Applies an action on all matching form widgets found inside a form view model.
        /// </summary>
        /// <param name="formViewModel">The form view model search</param>
        /// <param name="condition">A condition that must return True or False</param>
        /// <param name="containerCondition">An optional condition that is used to filter containers while searching</param>
        /// <param name="action">THe action to execute on result</param>
        public static bool ApplyActionToAllMatchingWidgets(this IFormViewModel formViewModel,
            Func<IWidgetViewModel, bool> condition,
            Func<IWidgetViewModel, bool> containerCondition,
            Action<IWidgetViewModel> action)
        {
            // Passing false visits every match, including matches nested inside other matches.
            return formViewModel.ApplyActionToMatchingWidgetInForm(condition, containerCondition,
                CreateWidgetAction(action), false);
        }

        /// <summary>
        ///     Applies an action on the first matching widget found inside a widget view model.
        /// </summary>
        /// <param name="widgetToStartSearch">The widget to search</param>
        /// <param name="condition">A condition that must return True or False</param>
        /// <param name="containerCondition">An optional condition that is used to filter containers while searching</param>
        /// <param name="action">THe action to execute on result</param>
        public static bool ApplyActionToFirstMatchingWidget(this IWidgetViewModel widgetToStartSearch,
            Func<IWidgetViewModel, bool> condition,
            Func<IWidgetViewModel, bool> containerCondition,
            Action<IWidgetViewModel> action)
        {
            return widgetToStartSearch.ApplyActionToMatchingWidgetInWidget(condition, containerCondition,
                CreateWidgetAction(action));
        }

        /// <summary>
        ///     Applies an action on all matching widgets found inside a widget view model.
        /// </summary>
        /// <param name="widgetToStartSearch">The widget to search</param>
        /// <param name="condition">A condition that must return True or False</param>
        /// <param name="containerCondition">An optional condition that is used to filter containers while searching</param>
        /// <param name="action">THe action to execute on result</param>
        public static bool ApplyActionToAllMatchingWidgets(this IWidgetViewModel widgetToStartSearch,
            Func<IWidgetViewModel, bool> condition,
            Func<IWidgetViewModel, bool> containerCondition,
            Action<IWidgetViewModel> action)
        {
            return widgetToStartSearch.ApplyActionToMatchingWidgetInWidget(condition, containerCondition,
                CreateWidgetAction(action), false);
        }

        private static Func<IWidgetViewModel, IChildOwnerWidgetViewModel, int, bool> CreateWidgetAction(
            Action<IWidgetViewModel> action)
        {
            // The wrapped action always reports true, so a match that runs a plain action always
            // counts as applied and stops a first-match search.
            return (widget, parentWidget, positionInParent) =>
            {
                action(widget);
                return true;
            };
        }

        private static bool ApplyActionToMatchingWidgetInForm(this IFormViewModel formViewModel,
            Func<IWidgetViewModel, bool> condition,
            Func<IWidgetViewModel, bool> containerCondition,
            Func<IWidgetViewModel, IChildOwnerWidgetViewModel, int, bool> action,
            bool applyActionOnFirstMatchOnly = true)
        {
            // The header is searched before the root widget, so a match in the header wins in
            // first-match mode. The non-short-circuit '&' means that in all-matches mode the root
            // widget is searched too, even when the header already matched. A null header gives
            // false here, because the recursive walk returns false for a null widget.
            if ((formViewModel?.Header.ApplyActionToMatchingWidgetInWidget(condition, containerCondition, action,
                    applyActionOnFirstMatchOnly) ?? false) & applyActionOnFirstMatchOnly)
            {
                return true;
            }

            // Search all root form children widgets
            return formViewModel?.RootWidget.ApplyActionToMatchingWidgetInWidget(condition, containerCondition, action,
                applyActionOnFirstMatchOnly) ?? false;
        }

        private static bool ApplyActionToMatchingWidgetInWidget(this IWidgetViewModel widgetToStartSearch,
            Func<IWidgetViewModel, bool> condition,
            Func<IWidgetViewModel, bool> containerCondition,
            Func<IWidgetViewModel, IChildOwnerWidgetViewModel, int, bool> action,
            bool applyActionOnFirstMatchOnly = true)
        {
            // The start widget has no parent, so it gets a null parent and position -1. An insert
            // or remove that matches the start widget itself returns false, because a null parent
            // is not an IContainerViewModel.
            return widgetToStartSearch.ApplyActionToMatchingWidget(null, -1, condition, containerCondition, action,
                applyActionOnFirstMatchOnly);
        }

        private static bool ApplyActionToMatchingWidget(this IWidgetViewModel widget,
            IChildOwnerWidgetViewModel parentWidget, int positionInParent,
            Func<IWidgetViewModel, bool> condition, Func<IWidgetViewModel, bool> containerCondition,
            Func<IWidgetViewModel, IChildOwnerWidgetViewModel, int, bool> action,
            bool applyActionOnFirstMatchOnly = true)
        {
            if (widget == null)
            {
                return false;
            }

            // The condition is tested on the widget before its children, so a matching container
            // is acted on before anything inside it.
            var isMatching = condition(widget);
            if (isMatching)
            {
                var isActionApplied = action(widget, parentWidget, positionInParent);
                // In first-match mode the result of the action is returned even when it is false,
                // so the children of a matched widget are never searched. The enclosing loop then
                // moves on to the next sibling.
                if (applyActionOnFirstMatchOnly)
                {
                    return isActionApplied;
                }
            }

            // Only IChildOwnerWidgetViewModel widgets are descended into. Leaf widgets end the
            // branch.
            if (!(widget is IChildOwnerWidgetViewModel container))
            {
                return false;
            }

            // containerCondition only decides whether a container's children are visited. The
            // container itself has already been tested against the condition above.
            if (containerCondition != null && !containerCondition(widget))
            {
                return false;
            }

            return ApplyActionToMatchingWidgetInContainer(container, condition, containerCondition, action,
                applyActionOnFirstMatchOnly);
        }

        private static bool ApplyActionToMatchingWidgetInContainer(
            this IChildOwnerWidgetViewModel parentWidget,
            Func<IWidgetViewModel, bool> condition,
            Func<IWidgetViewModel, bool> containerCondition,
            Func<IWidgetViewModel, IChildOwnerWidgetViewModel, int, bool> action,
            bool applyActionOnFirstMatchOnly)
        {
            var isTaskApplied = false;

            var positionInParent = 0;
            // In first-match mode the loop breaks right after a successful action. An insert or
            // remove performed by that action is therefore followed by no further enumeration of
            // Children.
            foreach (var widget in parentWidget.Children)
            {
                var isActionApplied = widget.ApplyActionToMatchingWidget(
                    parentWidget,
                    positionInParent,
                    condition,
                    containerCondition,
                    action,
                    applyActionOnFirstMatchOnly);

                // Results are ORed together, so in all-matches mode the method returns true if any
                // child branch applied the action.
                isTaskApplied |= isActionApplied;
                if (isActionApplied && applyActionOnFirstMatchOnly)
                {
                    break;
                }

                // The position is the zero-based index in enumeration order, and the insert and
                // remove helpers use it as the child index. For example, the third child gets
                // position 2.
                positionInParent++;
            }

            return isTaskApplied;
        }

        #endregion
    }
}
