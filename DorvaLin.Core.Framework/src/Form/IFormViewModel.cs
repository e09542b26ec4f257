/*
 * Describes a form view model: its definition, in-app id, source intent, parameters, mode,
 * appearance, header, root widget, context and script context. Members marked internal cover
 * source, view state, contents, loading, parent attachment, extension forms, initialization and
 * unloading. The public part covers reloading, finishing and applying events, validation,
 * navigation, progress and dismissal. Property changes are announced through
 * INotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.Framework.Form
{
	public interface IFormViewModel : IBaseViewModel, INotifyPropertyChanged
	{
		FormDefinition Definition { get; }
		string InAppId { get; }

		IntentDefinition SourceIntent { get; }
		IFormParameters Parameters { get; }

		FormState Mode { get; }

		FormStyle Style { get; set; }

		Color? BackgroundColor { get; set; }
		PopupStyle? PopupStyle { get; set; }

		/// <summary>
		/// Internal interface members are visible only within this assembly.
		/// </summary>
		internal FormNavigationSource Source { get; }
		internal IFormViewState ViewState { get; }

		WidgetViewModel RootWidget { get; }

		HeaderViewModel Header { get; }

		/// <summary>
		/// Readable by anyone, but only code inside this assembly can set the context.
		/// </summary>
		IContext Context { get; internal set; }

		internal void SetContents(HeaderViewModel header, WidgetViewModel rootWidget);

		/// <summary>
		/// loadContents decides whether contents load at all; loadContentsDeferred decides whether
		/// that loading is deferred.
		/// </summary>
		internal Task LoadAsync(bool loadContents, bool loadContentsDeferred);

		Task ReloadAsync();

		internal event FormParentEventHandler AttachedToParent;
		internal event FormParentEventHandler DetachedFromParent;

		internal void AttachToParent(IFormParent formParent);
		internal void DetachFromParent(IFormParent formParent);

		internal void AttachExtensionForm(IFormViewModel extensionFormViewModel);

		IScriptContext ScriptContext { get; }

		Task FinishEventsAsync();

		Task<FormEventExecutionResult> ExecuteApplyEventsAsync();

		void ShowErrorMessage(string errorMessage);

		void Navigate(IntentProperty intentProperty, IContextItem exportedContextItem);

		void Navigate(IntentProperty intentProperty, INavigationOptions navigationOptions);

		IProgressTracker ProgressTracker { get; }

		/// <summary>
		/// Takes a Func&lt;Task&gt;, so the implementation decides when the action runs.
		/// </summary>
		Task ExecuteWithProgressAsync(Func<Task> action);

		event EventHandler Hidden;
		event EventHandler ShownAgain;

		bool Unloaded { get; }

		internal void Initialize(FormDefinition formDefinition, FormNavigationSource source);
		void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass);

		void OnHidden();
		void OnShownAgain();

		internal event EventHandler Unloading;

		Task<IEnumerable<ValidationIssue>> ValidateAsync();

		bool IsDismissable { get; }

		/// <summary>
		/// Three overloads: no result, a bare result type, or a full ModalFormResult.
		/// </summary>
		Task DismissAsync();
		Task DismissAsync(ModalFormResultType modalFormResultType);
		Task DismissAsync(ModalFormResult modalFormResult);
	}
}
