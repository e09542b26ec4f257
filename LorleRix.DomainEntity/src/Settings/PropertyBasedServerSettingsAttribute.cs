/*
 * Marks a settings class and can name its server object type.
 */
using System;

namespace LorleRix.DomainEntity.Settings
{
    public class PropertyBasedServerSettingsAttribute : Attribute
    {
        public string ObjectTypeName { get; set; }
    }
}
