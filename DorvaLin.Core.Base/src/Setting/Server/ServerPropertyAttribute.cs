/*
 * Attribute for properties that records a group, a key, a macro flag and an optional backend. It
 * also remembers whether the backend was given at all.
 */
using LorleRix.Backend.Server;
using System;

namespace DorvaLin.Core.Base.Setting.Server
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ServerPropertyAttribute : Attribute
    {
        private XrmBackend? _backend;

        public string Group { get; }

        public string Key { get; }

        public bool ContainsMacro { get; set; }

        public XrmBackend Backend
        {
            get => _backend.GetValueOrDefault();
            set => _backend = value;
        }

        /// <summary>
        /// False when Backend was never assigned, a case its getter can't show because it then
        /// returns the enum's default value.
        /// </summary>
        public bool BackendSpecified => _backend.HasValue;

        public ServerPropertyAttribute(string group, string key)
        {
            Group = group;
            Key = key;
        }
    }
}
