namespace DorvaLin.Core.Framework.Scripting.Interop.Iteration
{
    using System.Collections;

    /// <summary>
    ///     A basic script iterator based on an <see cref="IEnumerator" />.
    /// </summary>
    public class ScriptIterator : ScriptObjectBase
    {
        private readonly IEnumerator _enumerator;
        private bool _hasNext;

        /// <summary>
        ///     Turn the next item in the iteration.
        /// </summary>
        /// <returns>The item instance.</returns>
        [ScriptObjectMethod("next")]
        public ScriptIteratorItem Next()
        {
            // After MoveNext has returned false it is not called again, so calling next repeatedly
            // past the end is harmless and always yields a done item.
            if (this._hasNext)
            {
                this._hasNext = this._enumerator.MoveNext();
            }

            // Current is only valid after a successful MoveNext, so past the end null is returned
            // instead, with done set to true.
            return new ScriptIteratorItem(this._hasNext ? this._enumerator.Current : null, !this._hasNext);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ScriptIterator" /> class.
        /// </summary>
        /// <param name="enumerator">The enumerator.</param>
        public ScriptIterator(IEnumerator enumerator)
        {
            this._enumerator = enumerator;

            // Starts true so the first call to next advances the enumerator onto its first
            // element.
            this._hasNext = true;
        }
    }
}
