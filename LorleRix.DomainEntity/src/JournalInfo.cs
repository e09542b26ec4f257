using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// The current version (ETag) of one record. Serialised through JournalInfoConverter.
    /// </summary>
    [JsonConverter(typeof(JournalInfoConverter))]
    public class JournalInfo : IJournalInfo
    {
        public GUID GUID { get; }

        public string ETag { get; }

        public JournalInfo(GUID guid, string etag)
        {
            GUID = guid;
            ETag = etag;
        }
    }

    /// <summary>
    /// The versions of several records ({"OBJECTS": [{GGUID, ETAG}, ...]}).
    /// </summary>
    [JsonConverter(typeof(JournalInfoListConverter))]
    public class JournalInfoList
    {
        private List<JournalInfo> _objects = new List<JournalInfo>();

        public IEnumerable<JournalInfo> Objects
        {
            get => _objects;
            set => _objects = value?.ToList() ?? new List<JournalInfo>();
        }

        public void Add(JournalInfo journalInfo)
        {
            _objects.Add(journalInfo);
        }
    }
}
