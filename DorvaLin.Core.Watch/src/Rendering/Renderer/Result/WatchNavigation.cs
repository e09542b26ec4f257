using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Watch.Rendering.Renderer.Result
{
    /// <summary>
    /// Contains all information about a navigation in the watch domain.
    /// </summary>
    public struct WatchNavigation
    {
        /// <summary>
        /// The target form of this navigation.
        /// </summary>
        public FormDefinition TargetForm { get; }

        /// <summary>
        /// The data object which will be imported.
        /// This can be null!
        /// </summary>
        public ICoreDataObject CoreDataObject { get; }

        /// <summary>
        /// Instantiates a new instance of the <see cref="WatchNavigation"/> struct.
        /// </summary>
        /// <param name="targetForm">The target form of this navigation.</param>
        public WatchNavigation(FormDefinition targetForm)
            : this()
        {
            // Chaining to this() zero-initialises the struct, so CoreDataObject stays null.
            TargetForm = targetForm;
        }

        /// <summary>
        /// Instantiates a new instance of the <see cref="WatchNavigation"/> struct.
        /// </summary>
        /// <param name="targetForm">The target form of this navigation.</param>
        /// <param name="coreDataObject">The data object which will be imported.</param>
        public WatchNavigation(FormDefinition targetForm, ICoreDataObject coreDataObject)
        {
            TargetForm = targetForm;
            CoreDataObject = coreDataObject;
        }
    }
}
