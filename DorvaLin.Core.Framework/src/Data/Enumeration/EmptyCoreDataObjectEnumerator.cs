/*
 * Provides a single shared enumerator that yields nothing: MoveNextAsync always completes with
 * false and Current is always null.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data.Enumeration
{
    public class EmptyCoreDataObjectEnumerator : ICoreDataObjectEnumerator
    {
        public static EmptyCoreDataObjectEnumerator Instance { get; } = new EmptyCoreDataObjectEnumerator();
        
        public ICoreDataObject Current => null;

        /// <summary>
        /// Private, so Instance is the only object of this type.
        /// </summary>
        private EmptyCoreDataObjectEnumerator()
        {
        }

        public Task<bool> MoveNextAsync() => Task.FromResult(false);
    }
}
