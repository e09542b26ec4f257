/*
 * Wraps a command's parameters as a name-to-value dictionary and reads them either raw or as
 * object types. An object type parameter may be stored as an ObjectType, an ObjectTypeName or a
 * string; names are resolved through the given repository, and anything unresolvable gives null.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Command
{
    public class CommandParametersDefinition
    {
        /// <summary>
        /// The caller's dictionary is kept by reference, so later changes to it show through every
        /// member.
        /// </summary>
        private readonly IDictionary<string, object> _parameters;

        public CommandParametersDefinition(IDictionary<string, object> parameters)
        {
            _parameters = parameters;
        }

        public bool IsEmpty => !_parameters.Any();
        public IEnumerable<string> Names => _parameters.Keys;

        /// <summary>
        /// Returns null for a missing key, a null value, an unresolved name or a value of any other
        /// type.
        /// </summary>
        public ObjectType GetObjectTypeValue(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, string parameterName)
        {
            if (!_parameters.TryGetValue(parameterName, out var value) || value == null)
            {
                return null;
            }

            if (value is ObjectType objectType)
            {
                return objectType;
            }
            if (value is ObjectTypeName typeName)
            {
                return ResolveObjectType(objectTypeDefinitionRepository, typeName);
            }
            if (value is string type)
            {
                // A string containing a dot is taken as a fully qualified type id and built
                // without the repository. Otherwise it is converted implicitly to ObjectTypeName
                // and looked up.
                return type.Contains(".")
                    ? ObjectType.CreateWithFullyQualifiedTypeId(type)
                    : ResolveObjectType(objectTypeDefinitionRepository, type);
            }
            return null;
        }

        /// <summary>
        /// A missing name and a stored null both return null.
        /// </summary>
        public object GetValue(string parameterName)
        {
            return _parameters.TryGetValue(parameterName, out var parameterValue)
                ? parameterValue
                : null;
        }

        private ObjectType ResolveObjectType(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ObjectTypeName objectTypeName)
        {
            return objectTypeDefinitionRepository.TryGetObjectType(objectTypeName, out var result) ? result : null;
        }
    }
}
