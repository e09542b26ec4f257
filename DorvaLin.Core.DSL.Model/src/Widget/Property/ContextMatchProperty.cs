using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Form;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// This class represents all declared contexts for a header application action as parsed from json.
    /// </summary>
    public class ContextMatchProperty
    {
        public const string AllObjectTypeNames = "*";

        /// <summary>
        /// The match type that is specified by this context.
        /// </summary>
        public ContextMatchType ContextMatchType { get; }
        /// <summary>
        /// The set of context object type names for which this action is available. It is an empty set if the 
        /// match type is not <see cref="ContextMatchType.ObjectType"/>.
        /// </summary>
        public HashSet<ObjectTypeName> ObjectTypeNames { get; } = new HashSet<ObjectTypeName>();
        /// <summary>
        /// The source context object type name for which this action is available. It is null for all match types except 
        /// <see cref="ContextMatchType.LinkMassData"/> which implies massdata and single record.
        /// </summary>
        public ObjectTypeName SourceObjectTypeName { get; }
        /// <summary>
        /// The target context object type name for which this action is available. It is null for all match types except 
        /// <see cref="ContextMatchType.LinkMassData"/> which implies massdata and single record.
        /// </summary>
        public ObjectTypeName TargetObjectTypeName { get; }
        /// <summary>
        /// The required <see cref="FormState"/> for the screen being presented. This value is only
        /// specified when a match type of <see cref="ContextMatchType.DataObject"/> is requested. It is null for
        /// all other match types.
        /// 
        /// Note: This imposes a mode restriction upon the data object context, not the entire screen being presented.
        /// For example, you may navigate to a digital twin in Read mode, but there may be controls in the UI that
        /// allow the user to switch in to an inline Edit mode. In this scenario if the header application action
        /// specifies "Read" mode then it would not be rendered when the user is in inline Edit mode. If "Edit" mode
        /// were specified, however, then it would be rendered.
        /// </summary>
        public FormState? Mode { get; }

        /// <summary>
        /// Constructs an instance from a json object with the structure:
        ///     { "type":"objectType", "objecttypes":"object_type_names", "mode":"read|edit" }
        /// Where object_type_names is a string consisting of comma-delimited object type names
        /// and mode is only specified when the type is "dataObject".
        /// </summary>
        /// <param name="headerActionContextJson">A json object containing the context definition for a header
        /// application action.</param>
        public ContextMatchProperty(JObject headerActionContextJson)
        {
            // A missing type becomes empty and parses as Unknown, which reads no further fields.
            var contextTypeString = headerActionContextJson.Value<string>("type") ?? string.Empty;
            ContextMatchType = ParseContextType(contextTypeString);

            if (ContextMatchType == ContextMatchType.ObjectType)
            {
                // Entries are split on commas only and are not trimmed. Empty entries, such as the
                // middle one in "a,,b", are dropped by AddObjectTypeName.
                var objectTypeNames = headerActionContextJson.Value<string>("objecttypes")?.Split(',');
                if (objectTypeNames != null)
                {
                    foreach(var name in objectTypeNames)
                    {
                        AddObjectTypeName(name);
                    }
                }
            }
            else if(ContextMatchType == ContextMatchType.LinkMassData)
            {
                // Source and target keep their full names, unlike object types, and stay null when
                // missing or empty.
                SourceObjectTypeName = ValidateObjectTypeName(headerActionContextJson.Value<string>("source"));
                TargetObjectTypeName = ValidateObjectTypeName(headerActionContextJson.Value<string>("target"));
            }
            else if (ContextMatchType != ContextMatchType.Unknown
                     && ContextMatchType != ContextMatchType.DossierMassData)
            {
                // DataObject, MassData and DataObjectMassData read a single "objecttype" field.
                // DossierMassData reads no fields.
                AddObjectTypeName(headerActionContextJson.Value<string>("objecttype"));

                if (ContextMatchType == ContextMatchType.DataObject)
                {
                    // Only DataObject reads a mode. A value other than read or edit, in any case,
                    // leaves Mode null.
                    Mode = ParseMode(headerActionContextJson.Value<string>("mode"));
                }
            }
        }

        /// <summary>
        /// Creates a new instance with the given property values.
        /// </summary>
        public ContextMatchProperty(ContextMatchType contextMatchType, IEnumerable<ObjectTypeName> objectTypeNames, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName,FormState? mode)
        {
            ContextMatchType = contextMatchType;
            // Copies the names into a new set, so the caller's sequence is not shared. A null
            // sequence throws.
            ObjectTypeNames = new HashSet<ObjectTypeName>(objectTypeNames);
            SourceObjectTypeName = sourceObjectTypeName;
            TargetObjectTypeName = targetObjectTypeName;
            Mode = mode;
        }

        private ContextMatchType ParseContextType(string contextTypeString)
        {
            // Matching ignores case, so "LinkMassData" and "linkmassdata" both give LinkMassData.
            switch(contextTypeString.ToLowerInvariant())
            {
                case "objecttype":
                    return ContextMatchType.ObjectType;
                case "dataobject":
                    return ContextMatchType.DataObject;
                case "massdata":
                    return ContextMatchType.MassData;
                case "dataobjectmassdata":
                    return ContextMatchType.DataObjectMassData;
                case "dossiermassdata":
                    return ContextMatchType.DossierMassData;
                case "linkmassdata":
                    return ContextMatchType.LinkMassData;
                default:
                    return ContextMatchType.Unknown;
            }
        }

        private void AddObjectTypeName(string objectTypeName)
        {
            if (!IsValidObjectTypeName(objectTypeName))
            {
                return;
            }

            // Keeps only the part after the last dot: "app.module.Contact" becomes "Contact". A
            // name without a dot is kept whole.
            var lastDotIndex = objectTypeName.LastIndexOf('.');
            if (lastDotIndex >= 0)
            {
                objectTypeName = objectTypeName.Substring(lastDotIndex + 1);
            }

            // The set drops repeated names.
            ObjectTypeNames.Add(objectTypeName);
        }

        private ObjectTypeName ValidateObjectTypeName(string objectTypeName)
        {
            if(!IsValidObjectTypeName(objectTypeName))
            {
                return null;
            }

            return objectTypeName;
        }

        private bool IsValidObjectTypeName(string objectTypeName)
        {
            return !String.IsNullOrEmpty(objectTypeName);
        }

        private FormState? ParseMode(string mode)
        {
            switch(mode?.ToLowerInvariant())
            {
                case "read":
                    return FormState.Read;
                case "edit":
                    return FormState.Edit;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns a copy.
        /// </summary>
        public ContextMatchProperty Clone()
        {
            // The constructor copies the name set, so changing the clone's set leaves this one
            // unchanged.
            return new ContextMatchProperty(ContextMatchType, ObjectTypeNames, SourceObjectTypeName, TargetObjectTypeName, Mode);
        }
    }
}
