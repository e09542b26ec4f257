namespace DorvaLin.Core.Framework.Scripting.Interop.Iteration
{
    using System.Threading.Tasks;

    using VelreRa.Collection;

    /// <summary>
    ///     A script iterator implementation for asynchronous iterators.
    /// </summary>
    public class AsyncScriptIterator : ScriptObjectBase
    {
        private readonly IAsyncEnumerator _enumerator;
        private bool _hasNext;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AsyncScriptIterator" /> class. 
        /// </summary>
        /// <param name="enumerator">The asynchronous enumerator to use.</param>
        public AsyncScriptIterator(IAsyncEnumerator enumerator)
        {
            this._enumerator = enumerator;

            this._hasNext = true;
        }

        /// <summary>
        ///     Asynchronously return the next item in the iteration.
        /// </summary>
        /// <returns>The task.</returns>
        [ScriptObjectMethod("next")]
        public async Task<ScriptIteratorItem> NextAsync()
        {
            // Once the enumerator has reported its end it is never advanced again, so repeated
            // calls after the end keep returning a done item without touching the enumerator.
            if (this._hasNext)
            {
                this._hasNext = await this._enumerator.MoveNextAsync();
            }

            // Current is read only while items remain; past the end the value is null and done is
            // true, matching the shape scripts expect from an iterator.
            return new ScriptIteratorItem(this._hasNext ? this._enumerator.Current : null, !this._hasNext);
        }
    }
}
