using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model.Widget.Custom
{
    /// <summary>
    /// A web widget an app brings along: its id, the hash of its content package and the
    /// properties it accepts.
    /// </summary>
    public class CustomWidgetDefinition
    {
        public string Id { get; }

        public string ContentPackageHash { get; }

        public IReadOnlyList<CustomWidgetPropertyDefinition> Properties { get; }

        public CustomWidgetDefinition(string id, string contentPackageHash, IReadOnlyList<CustomWidgetPropertyDefinition> properties)
        {
            Id = id;
            ContentPackageHash = contentPackageHash;
            Properties = properties;
        }
    }

    public class CustomWidgetPropertyDefinition
    {
        public string Name { get; }

        public string Type { get; }

        public bool IsCollection { get; }

        public CustomWidgetPropertyDefinition(string name, string type, bool isCollection)
        {
            Name = name;
            Type = type;
            IsCollection = isCollection;
        }
    }
}
