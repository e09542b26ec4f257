/*
 * Pairs a stream with a dictionary from icon references to strings; the constructor stores both
 * references exactly as passed.
 */
using System.Collections.Generic;
using System.IO;

namespace LorleRix.DomainEntity.Crafty.Icons
{
    public class CraftyIconPackage
    {
        public Stream Stream { get; }
        public IReadOnlyDictionary<CraftyIconReference, string> FileMap { get; }
        public CraftyIconPackage(Stream stream, IReadOnlyDictionary<CraftyIconReference, string> fileMap)
        {
            Stream = stream;
            FileMap = fileMap;
        }
    }
}
