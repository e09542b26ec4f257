/*
 * Field metadata seen by scripts: a field name, plus flags for readable, updateable, mandatory,
 * recommended, hidden and custom.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
    public interface IScriptFieldDefinition
    {
     
        FieldName FieldName { get; }

        bool Readable { get; }
        bool Updateable { get; }
        bool Mandatory { get;  }
        bool Recommended { get;  }
        bool Hidden { get; }
        bool Custom { get; }
        
    }
}
