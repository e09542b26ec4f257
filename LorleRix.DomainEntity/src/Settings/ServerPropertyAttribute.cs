/*
 * Names the server setting behind a property by group and key. ContainsMacro is an optional named
 * argument that marks a group containing a macro.
 */
using System;

namespace LorleRix.DomainEntity.Settings
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ServerPropertyAttribute : Attribute
    {
        public string Group { get; }
	    public string Key { get; }
        public bool ContainsMacro { get; set; }

	    public ServerPropertyAttribute(string group, string key)
        {
            Group = group;
            Key = key;
        }
    }
}
