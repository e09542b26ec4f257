using System.Collections.Generic;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A list of objects of one kind.
    /// </summary>
    public class XrmObjectList<T> : List<T>, IXrmObjectList<T> where T : IXrmObject
    {
        public IReadOnlyList<T> Objects => this;

        public void AddObject(T xrmObject)
        {
            Add(xrmObject);
        }
    }
}
