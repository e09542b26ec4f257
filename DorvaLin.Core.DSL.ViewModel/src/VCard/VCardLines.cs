/*
 * Dictionary of parsed vCard lines from field key to raw value, with lookup by bare key name.
 */
using System.Linq;
using System.Collections.Generic;
using VelreRa.Extensions;

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
    public sealed class VCardLines : Dictionary<VCardKey, string>
	{		
		public VCardLines(IDictionary<VCardKey, string> vcardLines) : base()
		{
			this.AddMany(vcardLines);
		}

		public bool TryGetLine(string key, out KeyValuePair<VCardKey, string> vcardLine)
		{
			// The key alone decides the match, so among lines like TEL;HOME and TEL;CELL the first
			// one enumerated is returned.
			if (this.Any(line => line.Key.IsKey(key)))
			{
				vcardLine = this.First(line => line.Key.IsKey(key));
				return true;
			}

			vcardLine = default(KeyValuePair<VCardKey, string>);
			return false;
		}
	}	
}
