/*
 * Property-only attribute that tags a property with a configuration key string, kept unchanged in
 * Key.
 */
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.InApp.Configuration
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigurationDefinitionPropertyAttribute : Attribute
    {
        public string Key { get; }

        public ConfigurationDefinitionPropertyAttribute(string key)
        {
            Key = key;
        }
    }
}
