namespace DorvaLin.Core.Framework.Scripting.Interop.Iteration
{
    /// <summary>
    ///     An iterator item properties holder.
    /// </summary>
    public class ScriptIteratorItem : ScriptObjectBase
    {
        /// <summary>
        ///     Gets whether there are <c>done</c> or not.
        /// </summary>
        [ScriptObjectProperty("done")]
        public bool Done { get; }

        /// <summary>
        ///     Gets the <c>value</c>.
        /// </summary>
        [ScriptObjectProperty("value")]
        public object Value { get; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ScriptIteratorItem" /> class.
        /// </summary>
        /// <param name="value">The value contained in this item.</param>
        /// <param name="done">Whether this item is the last one of an iteration.</param>
        public ScriptIteratorItem(object value, bool done)
        {
            // For a done item the value is null; scripts should test done before using value.
            this.Value = value;
            this.Done = done;
        }
    }
}
