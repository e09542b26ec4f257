/*
 * Wraps a form view model that is built on demand: CreateForm lets the content, then an optional
 * extra action, fill a CustomFormConfigurator, constructs the view model from it and keeps it in
 * _formViewModel. The Hidden and ShownAgain events, ProgressTracker and DismissAsync forward to
 * that view model, and do nothing or yield null while none exists. ReconfigureAsync hands the work
 * to the owner, and the content is told when the first view model is created and when it unloads.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Progress;

namespace DorvaLin.Core.Framework.Form.Custom
{
    internal sealed class CustomForm : ICustomForm
    {
        private readonly IFormViewModelFactory _formViewModelFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly ICustomFormOwner _customFormOwner;
        private readonly ICustomFormContent _customFormContent;
        
        /// <summary>
        /// Subscribing before CreateForm has built a view model does nothing. A handler is attached
        /// only to the view model that exists at that moment, so a later rebuild does not carry it
        /// over.
        /// </summary>
        public event EventHandler Hidden
        {
            add
            {
                if (_formViewModel != null)
                {
                    _formViewModel.Hidden += value;
                }
            }
            remove
            {
                if (_formViewModel != null)
                {
                    _formViewModel.Hidden -= value;
                }
            }
        }

        /// <summary>
        /// Forwards the same way as Hidden, so subscribing is a no-op before the first CreateForm.
        /// </summary>
        public event EventHandler ShownAgain
        {
            add
            {
                if (_formViewModel != null) { _formViewModel.ShownAgain += value; }
            }
            remove
            {
                if (_formViewModel != null) { _formViewModel.ShownAgain -= value; }
            }
        }

        /// <summary>
        /// Null until CreateForm has run at least once.
        /// </summary>
        public IProgressTracker ProgressTracker => _formViewModel?.ProgressTracker;

        /// <summary>
        /// Assigned by CreateForm and replaced on every later call; null before the first.
        /// </summary>
        private IFormViewModel _formViewModel;
        
        public CustomForm(IFormViewModelFactory formViewModelFactory, ICrossControlFactory crossControlFactory, ICustomFormOwner customFormOwner, ICustomFormContent customFormContent)
        {
            _formViewModelFactory = formViewModelFactory;
            _crossControlFactory = crossControlFactory;
            _customFormOwner = customFormOwner;
            _customFormContent = customFormContent;
        }

        /// <summary>
        /// The content configures first and the optional action second, so the action sees what the
        /// content set up and can add to it.
        /// </summary>
        internal IFormViewModel CreateForm(Action<CustomFormConfigurator> additionalConfigurationAction = null)
        {
            var formViewModelConfigurator = new CustomFormConfigurator(_formViewModelFactory, _crossControlFactory);
            _customFormContent.Configure(formViewModelConfigurator);

            additionalConfigurationAction?.Invoke(formViewModelConfigurator);
            
            // Captured before the assignment below, because the field is non-null afterwards. Only
            // the first build hooks Unloading and calls OnFormCreated.
            var isNewForm = _formViewModel == null;
            _formViewModel = formViewModelConfigurator.Construct();

            if (isNewForm)
            {
                _formViewModel.Unloading += OnFormUnloading;
                _customFormContent.OnFormCreated(this);
            }
            
            return _formViewModel;
        }

        /// <summary>
        /// Detaches itself from the current view model before notifying the content, so a repeated
        /// Unloading from that same view model does not reach the content again.
        /// </summary>
        private void OnFormUnloading(object sender, EventArgs eventArgs)
        {
            if (_formViewModel != null)
            {
                _formViewModel.Unloading -= OnFormUnloading;
            }
            _customFormContent.OnFormUnloading();
        }

        /// <summary>
        /// Only awaits the owner; any rebuild happens through the owner, not here.
        /// </summary>
        public async Task ReconfigureAsync()
        {
            await _customFormOwner.ReconfigureFormAsync();
        }

        /// <summary>
        /// Does nothing when no view model has been created yet. The result is passed through as
        /// given, null included.
        /// </summary>
        public async Task DismissAsync(ModalFormResult modalFormResult = null)
        {
            if (_formViewModel != null)
            {
                await _formViewModel.DismissAsync(modalFormResult);
            }
        }
    }
}
