/*
 * Passes a form-created event to each modifier in the inherited Items collection, letting the
 * whole set act as one IFormModifier.
 */
using System;
using VelreRa.Logging;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Common.Pluggable.Registry;

namespace DorvaLin.Core.Framework.Form
{
    public class FormModifierService :
        AppConstructCollectionRegistryBase<IFormModifier, FormModifierAttribute>,
        IFormModifierService, IFormModifier
    {
        public FormModifierService(IAppConstructTypeResolver appConstructTypeResolver,
            IAppConstructFactory appConstructFactory)
            : base(appConstructTypeResolver, appConstructFactory)
        {
        }

        private static readonly ILogger Logger = LogManager.Get("FormModifierService");

        public void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            // Modifiers run in turn on the same view model, so later ones see changes made by
            // earlier ones.
            foreach (var formModifier in this.Items)
            {
                try
                {
                    formModifier.OnAfterFormCreated(formViewModel);
                }
                catch (Exception ex)
                {
                    // Swallowing the exception keeps one failing modifier from stopping the rest
                    // or reaching the form's creator.
                    Logger.Error("Failed executing form modifier.", ex);
                }
            }
        }
    }
}
