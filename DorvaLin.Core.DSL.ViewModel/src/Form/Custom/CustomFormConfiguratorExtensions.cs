using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Group;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Rendering.ViewModel;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Form.Custom
{
    /// <summary>
    /// Экстеншены фабрики кастомных форм.
    /// </summary>
    public static class CustomFormConfiguratorExtensions
    {
        /// <summary>
        /// Добавляет виджет заголовка формы с указанным текстом.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="title">Заголовок формы.</param>
        /// <returns>Конфигуратор.</returns>
        public static ICustomFormConfigurator WithTitle(this ICustomFormConfigurator configurator, string title)
        {
            // The title goes into the form header, not the body. It is wrapped in a
            // ScriptableProperty holding the literal text, while the group caption uses a
            // TranslationProperty instead.
            return configurator.WithWidgetInHeader(
                new TitleDefinition
                {
                    Caption = new ScriptableProperty<string>(title)
                });
        }

        /// <summary>
        /// Добавляет кнопку на панель инструментов формы с указанными настройками.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="toolbarAlignment">Выравнивание кнопки на панели инструментов.</param>
        /// <param name="command">Команда, вызываемая по нажатию на кнопку.</param>
        /// <param name="caption">Подпись кнопки.</param>
        /// <param name="highlighted">Признак "выделенной" кнопки.</param>
        /// <returns>Конфигуратор.</returns>
        public static ICustomFormConfigurator WithToolbarButton(this ICustomFormConfigurator configurator,
            Alignment toolbarAlignment, ICommand command, string caption, bool highlighted = false)
        {
            // Textual button: the icon argument is null. Highlighted is set after construction, so
            // the default value false leaves the button unhighlighted.
            var button = new CustomToolbarButtonViewModel(ButtonStyle.CAPTION, caption, null, command)
            {
                Highlighted = highlighted
            };

            return configurator.WithWidgetInToolbar(toolbarAlignment, button);
        }

        /// <summary>
        /// Добавляет кнопку на панель инструментов формы с указанными настройками.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="toolbarAlignment">Выравнивание кнопки на панели инструментов.</param>
        /// <param name="command">Команда, вызываемая по нажатию на кнопку.</param>
        /// <param name="icon">Иконка кнопки.</param>
        /// <returns>Конфигуратор.</returns>
        public static ICustomFormConfigurator WithToolbarIconButton(this ICustomFormConfigurator configurator,
            Alignment toolbarAlignment, ICommand command, string icon)
        {
            // The icon name is resolved as a resource through CrossImage.FromResource when the
            // button is created. This overload takes no caption and has no highlighted flag.
            var button = new CustomToolbarButtonViewModel(ButtonStyle.ICON, CrossImage.FromResource(icon), command);

            return configurator.WithWidgetInToolbar(toolbarAlignment, button);
        }

        /// <summary>
        /// Добавляет кнопку на панель инструментов формы с настройками из указанной дефиниции.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="toolbarAlignment">Выравнивание кнопки на панели инструментов.</param>
        /// <param name="command">Стандартная команда бизнес-логики, на основе которой создается кнопка.</param>
        /// <returns>Конфигуратор.</returns>
        public static ICustomFormConfigurator WithToolbarCommand(this ICustomFormConfigurator configurator,
            Alignment toolbarAlignment, CommandProperty command)
        {
            // Unlike the two button helpers, this adds a definition built from a business-logic
            // command property rather than a ready-made button view model.
            var item = new ToolbarCommandItemDefinition
            {
                Command = command
            };

            return configurator.WithWidgetInToolbar(toolbarAlignment, item);
        }

        /// <summary>
        /// Добавляет виджет-контейнер типа <see cref="VerticalLayoutDefinition"/> на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="childWidgetActions">Действия, добавляющие дочерние виджеты контейнера.</param>
        public static void AddVerticalLayoutWidget(this ICustomFormConfigurator configurator,
            params Action[] childWidgetActions)
        {
            // Every container helper delegates to AddContainerWidget with the child actions. With
            // an empty params array the container is added without children.
            configurator.AddContainerWidget(new VerticalLayoutDefinition(), childWidgetActions);
        }

        /// <summary>
        /// Добавляет виджет-контейнер типа <see cref="ZLayoutDefinition"/> на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="childWidgetActions">Действия, добавляющие дочерние виджеты контейнера.</param>
        public static void AddZLayoutWidget(this ICustomFormConfigurator configurator, params Action[] childWidgetActions)
      {
            // Same container contract as the vertical layout, using a ZLayoutDefinition instead.
            configurator.AddContainerWidget(new ZLayoutDefinition(), childWidgetActions);
        }

        /// <summary>
        /// Добавляет компонуемый виджет-контейнер на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="layouterFactory">Фабрика для создания компоновщика виджета.</param>
        /// <param name="childWidgetActions">Действия, добавляющие дочерние виджеты контейнера.</param>
        public static void AddLayoutableWidget(this ICustomFormConfigurator configurator,
            LayouterFactory layouterFactory, params Action[] childWidgetActions)
        {
            // A view model built from the layouter factory is passed where the other layout
            // helpers pass a definition.
            configurator.AddContainerWidget(
                new SimpleLayoutableContainerViewModel(layouterFactory),
                childWidgetActions);
        }

        /// <summary>
        /// Добавляет группу (виджет-контейнер с заголовком) на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="caption">Заголовок группы.</param>
        /// <param name="childWidgetActions">Действия, добавляющие дочерние виджеты контейнера.</param>
        public static void AddGroupWidget(this ICustomFormConfigurator configurator,
            string caption, params Action[] childWidgetActions)
        {
            // The group caption is a TranslationProperty, unlike the header title, which uses a
            // ScriptableProperty.
            var container = new GroupDefinition
            {
                Caption = new TranslationProperty(caption)
            };

            configurator.AddContainerWidget(container, childWidgetActions);
        }

        /// <summary>
        /// Добавляет отображаемый виджет на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="rendererFactory">Фабрика отрисовщика виджета.</param>
        /// <param name="rendererViewModel">Вью-модель отрисовщика виджета.</param>
        public static void AddRenderableWidget(this ICustomFormConfigurator configurator,
            RendererFactory rendererFactory, BaseViewModel rendererViewModel)
        {
            var model = new SimpleRenderableViewModel(rendererFactory, rendererViewModel);
            // The renderer factory and its view model are paired in one simple view model and
            // added as a single widget.
            configurator.AddWidget(model);
        }

        /// <summary>
        /// Добавляет виджет-список элементов на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="listRenderer">Отрисовщик списка (<see cref="IListRenderer"/>).</param>
        /// <param name="items">Элементы списка.</param>
        /// <param name="itemSelectedAction">Действие, выполняемое при выделении элемента списка.</param>
        /// <param name="itemSeparatorsVisible">
        ///     Видимость сепараторов для списка. Сепараторы отделяют элементы списка друг от друга.
        ///     По умолчанию видимы.
        /// </param>
        public static void AddRenderableListWidget<TItemViewModel>(this ICustomFormConfigurator configurator,
            IListRenderer listRenderer, IEnumerable<TItemViewModel> items, Action<TItemViewModel> itemSelectedAction,
            bool itemSeparatorsVisible = true)
            where TItemViewModel : BaseViewModel
        {
            // The selection action is wrapped in a typed SimpleCommand only when it is given; with
            // a null action the list view model receives a null command, so a list can be shown
            // without selection handling. The items sequence is passed as is and is not copied
            // here.
            var listViewModel = new SimpleRenderableListViewModel(listRenderer,
                                                                  items,
                                                                  itemSelectedAction != null
                                                                    ? new SimpleCommand<TItemViewModel>(itemSelectedAction) 
                                                                    : null, itemSeparatorsVisible);

            configurator.AddWidget(listViewModel);
        }

        /// <summary>
        /// Добавляет инлайновый виджет-список элементов на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="listRenderer">Отрисовщик списка (<see cref="IListRenderer"/>).</param>
        /// <param name="items">Элементы списка.</param>
        /// <param name="itemSelectedAction">Действие, выполняемое при выделении элемента списка.</param>
        /// <param name="itemSeparatorsVisible">
        ///     Видимость сепараторов для списка. Сепараторы отделяют элементы списка друг от друга.
        ///     По умолчанию видимы.
        /// </param>
        public static void AddRenderableInlineListWidget<TItemViewModel>(this ICustomFormConfigurator configurator,
            IListRenderer listRenderer, IEnumerable<TItemViewModel> items, Action<TItemViewModel> itemSelectedAction,
            bool itemSeparatorsVisible = true)
            where TItemViewModel : BaseViewModel
        {
            // Same rule as the non-inline list: a null selection action gives a null command. The
            // inline variant differs only in the view model type it creates.
            var listViewModel = new SimpleRenderableInlineListViewModel(listRenderer,
                                                                        items,
                                                                        itemSelectedAction != null
                                                                          ? new SimpleCommand<TItemViewModel>(itemSelectedAction)
                                                                          : null, itemSeparatorsVisible);

            configurator.AddWidget(listViewModel);
        }

        /// <summary>
        /// Добавляет контрол с текстом на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="text">Текст контрола.</param>
        /// <param name="multiline">Признак "возможен перенос строк в тексте".</param>
        public static void AddLabelControl(this ICustomFormConfigurator configurator,
            string text, bool multiline = false)
        {
            // The control is not built here. A factory delegate is registered, and the label is
            // created and filled only when the configurator calls it with a control factory. The
            // text and multiline values are captured by the closure at registration time.
            configurator.AddControl(controlFactory =>
            {
                var label = controlFactory.CreateLabel();
                label.Text = text;
                label.Multiline = multiline;

                return label;
            });
        }

        /// <summary>
        /// Добавляет контрол с иконкой и текстом на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="icon">Иконка контрола.</param>
        /// <param name="text">Текст контрола.</param>
        /// <param name="multiline">Признак "возможен перенос строк в тексте".</param>
        public static void AddIconLabelControl(this ICustomFormConfigurator configurator,
            ICrossImage icon, string text, bool multiline = false)
        {
            // Built lazily through the registered delegate, like the plain label. The icon is
            // captured by reference and assigned when the control is created.
            configurator.AddControl(controlFactory =>
            {
                var label = controlFactory.CreateIconLabel();
                label.Icon = icon;
                label.Text = text;
                label.Multiline = multiline;

                return label;
            });
        }

        /// <summary>
        /// Добавляет контрол с текстовым блоком на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="text">Текст контрола.</param>
        /// <param name="multiline">Признак "возможен перенос строк в тексте".</param>
        public static void AddTextBlockControl(this ICustomFormConfigurator configurator,
            string text, bool multiline = false)
        {
            // Creation is deferred to the configurator's control factory, just as for labels.
            configurator.AddControl(controlFactory =>
            {
                var textBlock = controlFactory.CreateTextBlock();
                textBlock.Text = text;
                textBlock.Multiline = multiline;

                return textBlock;
            });
        }

        /// <summary>
        /// Добавляет контрол с текстовым блоком с подписью на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="caption">Подпись текстового блока.</param>
        /// <param name="text">Текст контрола.</param>
        /// <param name="multiline">Признак "возможен перенос строк в тексте".</param>
        public static void AddCaptionedTextBlockControl(this ICustomFormConfigurator configurator,
            string caption, string text, bool multiline = false)
        {
            // The caption and text are captured now and applied to a new captioned text block each
            // time the delegate is invoked.
            configurator.AddControl(controlFactory =>
            {
                var captionedTextBlock = controlFactory.CreateCaptionedTextBlock();
                captionedTextBlock.Caption = caption;
                captionedTextBlock.Text = text;
                captionedTextBlock.Multiline = multiline;

                return captionedTextBlock;
            });
        }

        /// <summary>
        /// Добавляет контрол-список с автоматическим размером на форму.
        /// </summary>
        /// <param name="configurator">Конфигуратор.</param>
        /// <param name="items">Элементы списка.</param>
        /// <param name="selectedAction">Действие, выполняемое при выделении элемента списка.</param>
        /// <param name="itemSeparatorsVisible">
        /// Видимость сепараторов для списка. Сепараторы отделяют элементы списка друг от друга.
        /// По умолчанию видимы.
        /// </param>
        public static void AddAutoSizeListControl(this ICustomFormConfigurator configurator,
            IEnumerable<ICrossListItem> items, Action<ICrossListItem> selectedAction = null, bool itemSeparatorsVisible = true)
        {
            // The list is created lazily by the control factory; every setting below is applied
            // only when the configurator invokes this delegate.
            configurator.AddControl(controlFactory =>
            {
                var list = controlFactory.CreateAutoSizeList();
                // Items are copied with ToList when the factory delegate runs, not when this
                // method is called, so the sequence is enumerated at that later point and reflects
                // its contents then. A null items throws ArgumentNullException there rather than
                // here.
                list.Items = items.ToList();

                // With no selection action the list keeps whatever ItemSelectedCommand the factory
                // gave it; no command is created to wrap a null delegate.
                if (selectedAction != null)
                {
                    list.ItemSelectedCommand = new SimpleCommand<ICrossListItem>(selectedAction);
                }

                // This is applied whether or not a selection action was given. Separators stay
                // visible unless the caller turns them off.
                list.ItemSeparatorsVisible = itemSeparatorsVisible;

                return list;
            });
        }
    }
}
