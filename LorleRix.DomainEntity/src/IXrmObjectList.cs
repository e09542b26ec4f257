/*
 * A read-only list of objects of one IXrmObject type, with a membership test.
 */
namespace LorleRix.DomainEntity
{
    using System.Collections.Generic;

    public interface IXrmObjectList<T>
        where T : IXrmObject
    {
        IReadOnlyList<T> Objects { get; }

        bool Contains(T xrmObject);
    }
}
