/*
 * Immutable pair of a script library's name and content.
 */
namespace LorleRix.DomainEntity.Scripting
{
    public class ScriptLibrary
    {
        public string Name { get; }
        public string Content { get; }

        public ScriptLibrary(string name, string content)
        {
            Name = name;
            Content = content;
        }
    }
}
