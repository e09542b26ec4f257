/*
 * Declares a fluent builder for custom forms. With... methods return the configurator so calls can
 * chain; they set the app id, intent, parameters, event handlers, a primary context item, style,
 * and header or toolbar widgets. Body content is added through void Add... methods, where
 * containers take params arrays of child actions. ICustomFormContent.Configure receives this
 * configurator.
 */
using System;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.Framework.Form.Custom
{
	public interface ICustomFormConfigurator
	{
		ICustomFormConfigurator WithAppId(string appId);

		ICustomFormConfigurator WithIntentDefinition(DSL.Model.Intent.IntentDefinition intentDefinition);

		ICustomFormConfigurator WithFormParameter(IFormParameter formParameter);

		/// <summary>
		/// Generic over the event type; the handler must accept a FormEvent subtype and return a
		/// Task, as FormEventHandler requires.
		/// </summary>
		ICustomFormConfigurator WithEventHandler<TFormEvent>(FormEventHandler<TFormEvent> eventHandler) where TFormEvent : FormEvent;

		ICustomFormConfigurator WithPrimaryContextItem(string name, IContextItem contextItem);

		ICustomFormConfigurator WithStyle(FormStyle formStyle);

		ICustomFormConfigurator WithWidgetInHeader(IBaseWidgetDefinition widgetDefinition);
		ICustomFormConfigurator WithWidgetInHeader(WidgetViewModel widgetViewModel);

		ICustomFormConfigurator WithWidgetInToolbar(Alignment alignment, IBaseWidgetDefinition widgetDefinition);
		ICustomFormConfigurator WithWidgetInToolbar(Alignment alignment, WidgetViewModel widgetViewModel);

		/// <summary>
		/// T must be both a widget definition and a multiple-child owner; childWidgetActions are
		/// parameterless callbacks.
		/// </summary>
		ICustomFormConfigurator WithWidgetsInToolbar<T>(Alignment alignment, T childOwnerWidgetDefinition, params Action[] childWidgetActions) where T : IBaseWidgetDefinition, IMultipleChildOwnerWidgetDefinition;

		/// <summary>
		/// Takes an Action rather than a definition and, unlike the Add... calls below, returns the
		/// configurator.
		/// </summary>
		ICustomFormConfigurator WithRootWidget(Action rootWidgetAction);
		void AddContainerWidget(IContainerDefinition containerDefinition, params Action[] childWidgetActions);
		void AddContainerWidget<TContainerDefinition>(ContainerViewModel<TContainerDefinition> containerViewModel, params Action[] childWidgetActions) where TContainerDefinition : IContainerDefinition;
		void AddControlContainerWidget(params Action[] controlActions);

		void AddWidget(IBaseWidgetDefinition widgetDefinition);
		void AddWidget(WidgetViewModel widgetViewModel);

		/// <summary>
		/// One overload hands the caller an ICrossControlFactory to build the control; the other is
		/// a parameterless function returning it.
		/// </summary>
		void AddControl(Func<ICrossControlFactory, ICrossControl> controlFunc);
		void AddControl(Func<ICrossControl> control);
	}
}
