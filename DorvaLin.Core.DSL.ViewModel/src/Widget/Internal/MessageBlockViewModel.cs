/*
 * Shows a message block whose title, message and level are bound to script-driven properties of
 * its definition, with the icon name and background colour derived from the level. Initialize
 * fixes icon visibility once. Each ApplyContext disposes any earlier bindings and builds new ones,
 * and OnUnload releases them. Title, Message and Level are written through their setters, which
 * raise change notifications for the bound view.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
    /// <summary>
    /// A message banner in a form (smartdesign.base.MessageBlock): title, message and, when the
    /// definition shows one, an icon; the level picks the icon and the background colour. Title,
    /// message and level are scriptable and follow their scripts.
    /// </summary>
    public class MessageBlockViewModel : WidgetViewModel<IMessageBlockDefinition>
    {
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// One chain per scriptable property; null when the definition leaves that property unset,
        /// before the first ApplyContext, and after OnUnload.
        /// </summary>
        private ValueEvaluatorPropertyChain _titlePropertyChain;
        private ValueEvaluatorPropertyChain _messagePropertyChain;
        private ValueEvaluatorPropertyChain _levelPropertyChain;

        private string _title;
        private string _message;
        private MessageBlockLevel _level;
        private bool _iconVisible;

        public MessageBlockViewModel(IScriptEvaluatorFactory scriptEvaluatorFactory, IMainThreadDispatcher mainThreadDispatcher)
        {
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// The chains built in ApplyContext target these setters; each assignment raises a
        /// notification, also when the value is unchanged.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public MessageBlockLevel Level
        {
            get => _level;
            set
            {
                _level = value;
                OnPropertyChanged(nameof(Level));
                // Icon and BackgroundColor are computed from the level, so their changes are
                // announced together with it.
                OnPropertyChanged(nameof(Icon));
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        public string Icon
        {
            get
            {
                // Only Info and Error have their own icon; every other level, including values
                // outside the named cases, falls to the warning icon.
                switch (_level)
                {
                    case MessageBlockLevel.Info:
                        return "message_info";
                    case MessageBlockLevel.Error:
                        return "message_error";
                    default:
                        return "message_warn";
                }
            }
        }

        public bool IconVisible
        {
            get => _iconVisible;
            private set
            {
                _iconVisible = value;
                OnPropertyChanged(nameof(IconVisible));
            }
        }

        public Color BackgroundColor
        {
            get
            {
                // Chooses the same way as Icon: Info and Error get their own colour, and any other
                // level gets the warning colour.
                switch (_level)
                {
                    case MessageBlockLevel.Info:
                        return Colors.MessageBlockInfoBackgroundColor;
                    case MessageBlockLevel.Error:
                        return Colors.MessageBlockErrorBackgroundColor;
                    default:
                        return Colors.MessageBlockWarnBackgroundColor;
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Read once from the definition and, unlike title, message and level, not bound to a
            // script.
            IconVisible = Definition.ShowIcon;
        }

        public override async Task ApplyContext(IContext context)
        {
            // The base applies the context first; the chains are rebuilt after it.
            await base.ApplyContext(context);

            // Earlier chains are disposed so that a repeated ApplyContext does not leave old
            // bindings writing into the same properties.
            _titlePropertyChain?.Dispose();
            _messagePropertyChain?.Dispose();
            _levelPropertyChain?.Dispose();

            // The three bindings are built one after another, each awaited before the next starts.
            _titlePropertyChain = await BindAsync(vm => vm.Title, Definition.Title);
            _messagePropertyChain = await BindAsync(vm => vm.Message, Definition.Message);
            _levelPropertyChain = await BindAsync(vm => vm.Level, Definition.Level);
        }

        /// <summary>
        /// An unset property leaves its value as it is (no chain).
        /// </summary>
        private async Task<ValueEvaluatorPropertyChain> BindAsync<TValue>(System.Linq.Expressions.Expression<System.Func<MessageBlockViewModel, TValue>> property, ScriptableProperty<TValue> scriptableProperty)
        {
            if (scriptableProperty == null)
            {
                return null;
            }

            // The chain targets the given property of this instance; the script context comes
            // through the lambda, which reads OwnerForm when called and yields null while the
            // widget has no owner form.
            return await ValueEvaluatorPropertyChainBuilder.Create(_mainThreadDispatcher)
                .For(this, property)
                .To(_scriptEvaluatorFactory.CreateForScriptableProperty(
                    new Framework.Scripting.ScriptContextProvider(() => OwnerForm?.ScriptContext),
                    scriptableProperty
                )).ApplyAsync();
        }

        public override void OnUnload()
        {
            base.OnUnload();
            // Each field is set to null after disposal, so a later ApplyContext or OnUnload does
            // not dispose the same chain twice.
            _titlePropertyChain?.Dispose();
            _titlePropertyChain = null;
            _messagePropertyChain?.Dispose();
            _messagePropertyChain = null;
            _levelPropertyChain?.Dispose();
            _levelPropertyChain = null;
        }
    }
}
