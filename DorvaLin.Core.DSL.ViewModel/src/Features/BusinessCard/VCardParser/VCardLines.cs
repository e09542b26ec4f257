/*
 * Holds parsed vCard lines keyed by VCardKey and finds a line by property name alone, ignoring
 * parameters and case.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser
{
    using System.Collections.Generic;
    using System.Linq;
    using VelreRa.Extensions;

    public sealed class VCardLines : Dictionary<VCardKey, string>
    {
        public VCardLines(IDictionary<VCardKey, string> vcardLines)
        {
            this.AddMany(vcardLines);
        }
        /// <summary>
        /// When several lines share a property name, such as two TEL lines with different types,
        /// the first one in the dictionary's enumeration order is returned. The lines are scanned
        /// once by Any and again by First.
        /// </summary>
        public bool TryGetLine(string key, out KeyValuePair<VCardKey, string> vcardLine)
        {
            if (this.Any(line => line.Key.IsKey(key)))
            {
                vcardLine = this.First(line => line.Key.IsKey(key));
                return true;
            }
            vcardLine = default;
            return false;
        }
    }
}
