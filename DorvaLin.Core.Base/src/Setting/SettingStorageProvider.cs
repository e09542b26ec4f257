/*
 * Hands out SettingStorage instances over one shared IValueStorage. Global is fixed and
 * unprefixed. Each section name gets its own instance, created on first request and reused
 * afterwards.
 */
using System.Collections.Generic;

using DorvaLin.Core.Base.Storage;

namespace DorvaLin.Core.Base.Setting
{
    public class SettingStorageProvider : ISettingStorageProvider
    {
        private readonly IValueStorage _valueStorage;

        public ISettingStorage Global { get; }

        private readonly IDictionary<string, ISettingStorage> _sections = new Dictionary<string, ISettingStorage>();

        public SettingStorageProvider(IValueStorage valueStorage)
        {
            _valueStorage = valueStorage;

            Global = new SettingStorage(_valueStorage);
        }

        public ISettingStorage GetForSection(string sectionName)
        {
            // The dictionary uses default case-sensitive string comparison, so 'Mail' and 'mail'
            // get separate instances with different prefixes. A null sectionName throws
            // ArgumentNullException here.
            if (!_sections.TryGetValue(sectionName, out var storage))
            {
                storage = new SettingStorage(_valueStorage, sectionName);
                _sections[sectionName] = storage;
            }

            return storage;
        }
    }
}
