using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity.Gbt;

namespace LorleRix.DomainEntity.EntityParser
{
    /// <summary>
    /// Reads a .gbt file: its first non-empty line names the object type, every further non-empty
    /// line holds the id of one record (32 hex digits, optionally with a 0x prefix). Surrounding
    /// white space is ignored. Content that does not follow this form is rejected with an
    /// ArgumentException.
    /// </summary>
    public class GbtFileParser : IGbtFileParser
    {
        public GbtFileContent Parse(string rawGbtFileContent)
        {
            if (string.IsNullOrWhiteSpace(rawGbtFileContent))
            {
                throw new ArgumentException("The gbt file is empty.", nameof(rawGbtFileContent));
            }

            var lines = rawGbtFileContent
                .Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
                .Select(line => line.Trim())
                .Where(line => line.Length > 0)
                .ToList();

            var objectTypeName = lines[0];
            if (objectTypeName.Any(char.IsWhiteSpace) || GUID.TryParse(objectTypeName, out _))
            {
                throw new ArgumentException("The gbt file does not start with an object type name.", nameof(rawGbtFileContent));
            }

            var guids = new List<GUID>();
            foreach (var line in lines.Skip(1))
            {
                if (!GUID.TryParse(line, out var guid))
                {
                    throw new ArgumentException("Invalid record id in gbt file: " + line, nameof(rawGbtFileContent));
                }
                guids.Add(guid);
            }

            if (guids.Count == 0)
            {
                throw new ArgumentException("The gbt file names no records.", nameof(rawGbtFileContent));
            }

            return new GbtFileContent(objectTypeName, guids);
        }
    }
}
