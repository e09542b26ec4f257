using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.Framework.Form
{ // class FormNavigationSource

    /// <summary>
    ///   Simple record to hold all possible form navigation parameters 
    ///   as the public interface only allows to call into the FormNavigationService
    ///   with a single parameter (formIdOrIntent).
    /// </summary>
    internal class FormNavigationSource
    { // class FormNavigationSource

        /// <summary>
        ///   Gets the <see cref="IntentDefinition"/>.
        /// </summary>
        public IntentDefinition IntentDefinition { get; }

        /// <summary>
        ///   Gets the <see cref="IExportedContext"/>.
        /// </summary>
        public IExportedContext ExportedContext { get; }

        /// <summary>
        ///   Gets the additional <see cref="IFormParameters"/>.
        /// </summary>
        public IFormParameters FormParameters { get; }

        /// <summary>
        ///   Initializes a new instance of the <see cref="FormNavigationSource"/> class.
        /// </summary>
        /// <param name="intentDefinition">
        ///   The intent definition whose form to display.
        /// </param>
        /// <param name="exportedContext">
        ///   (optional) The context to import into the new form.
        /// </param>
        /// <param name="formParameters">
        ///   (optional) The <see cref="IFormParameters" />.
        /// </param>
        public FormNavigationSource(IntentDefinition intentDefinition, IExportedContext exportedContext = null, IFormParameters formParameters = null)
        { // ctor
            // The intent is stored as given, with no null check, so a null intent only fails later
            // where the form is resolved.
            IntentDefinition = intentDefinition;
            ExportedContext = exportedContext;
            // A missing parameter set becomes an empty FormParameters, so readers of
            // FormParameters never need a null check; the exported context, by contrast, stays
            // null when omitted.
            FormParameters = formParameters ?? new FormParameters();
        } // ctor

    } // class FormNavigationSource
}
