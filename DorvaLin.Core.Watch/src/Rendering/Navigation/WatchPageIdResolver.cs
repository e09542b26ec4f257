using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Watch.Rendering.Navigation
{
    /// <summary>
    /// Contains all informations to build the page id for a specific watch page.
    /// The page id will be shown as id in the app-drawer of the pebble client.
    /// </summary>
    public static class WatchPageIdResolver
    {
        /// <summary>
        /// This methods creates a page id for a given form definition.
        /// </summary>
        /// <param name="targetForm">The target form.</param>
        /// <returns>Returns a new page id as <see cref="string"/>.</returns>
        public static string Resolve(FormDefinition targetForm)
        {
            // Without a data object the page id is just the form id.
            return Resolve(targetForm, null);
        }

        /// <summary>
        /// This methods creates a page id for a given form definition.
        /// </summary>
        /// <param name="targetForm">The target form.</param>
        /// <param name="coreDataObject">The object which will be imported as well.</param>
        /// <returns>Returns a new page id as <see cref="string"/>.</returns>
        public static string Resolve(FormDefinition targetForm, ICoreDataObject coreDataObject)
        {
            // Example: form id "Contact" and a GGUID g give "Contact/g", so each record gets its
            // own page.
            return coreDataObject == null
                ? targetForm.Id
                : $"{targetForm.Id}/{coreDataObject.GGUID}";
        }
    }
}
