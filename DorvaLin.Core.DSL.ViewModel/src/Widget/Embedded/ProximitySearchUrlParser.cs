using VelreRa.Util;
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    public class ProximitySearchUrlParser
    {
        private readonly KeyValuePairParser _parts = new KeyValuePairParser(';', '=');
        
        public string Command
        {
            get
            {
                return _parts["Command"];
            }
        }
        
        public GUID TableGuid
        {
            get
            {
                return GetTableGuid();
            }
        }
        public ObjectTypeName SourceDataType
        {
            get
            {
                return _parts["SourceDataType"];
            }
        }
        
        public string GeoTitleId
        {
            get
            {
                return _parts["GeoTileId"];
            }
        }

        public string ClusterCategory
        {
            get
            {
                return _parts["ClusterCategory"];
            }
        }

        public ProximitySearchUrlParser(string url)
        {
            // The prefix includes "Command", so the command must be the first part; the match
            // ignores case.
            if (!url.StartsWith("GW:///Command", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("wrong url format for proximity search: " + url);
            }

            var commandParts = url.Substring("GW:///".Length);
            _parts.Parse(commandParts);
        }

        private string GetTableGuid()
        {
            var tableGuid = _parts["Tableguid"];
            // A leading 0x in either case is removed: "0x1A2B" gives "1A2B", while "1A2B" passes
            // through unchanged.
            if(!tableGuid.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return tableGuid;
            }
            return tableGuid.Substring("0x".Length);
        }
    }
}
