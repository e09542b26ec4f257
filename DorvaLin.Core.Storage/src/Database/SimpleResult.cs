/*
 * Holds one value of type T in a settable Result property.
 */
namespace DorvaLin.Core.Storage.Database
{
    public class SimpleResult<T>
    {
        public T Result { get; set; }
    }
}
