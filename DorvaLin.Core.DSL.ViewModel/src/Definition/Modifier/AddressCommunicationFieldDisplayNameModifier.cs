/*
 * Shortens the display names of the Address object type's communication fields once object type
 * definitions are loaded. It covers the phone, email, fax and instant messaging field groups. Each
 * field name in a group is looked up in the Address definition, and a display name that ends in a
 * bracketed part is replaced by that part. Fields absent from the definition are skipped, and
 * nothing happens when the Address type or its field table is missing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
    /// <summary>
    /// Modifies the DisplayNames of Address' renamed communication fields (Work, Private, Cell).
    /// </summary>
    [DefinitionModifier(Backend = default(XrmBackend))]
    public class AddressCommunicationFieldDisplayNameModifier : DefinitionModifierBase
    {
        /// <summary>
        /// Group 1 is the text before the first opening bracket and holds no bracket. Group 2 is
        /// everything up to a closing bracket at the very end. Group 2 is greedy, so "A (B (C))"
        /// gives "B (C)", while "A (B) C" does not match because it does not end with ')'. A match
        /// running longer than one second throws RegexMatchTimeoutException.
        /// </summary>
        private static readonly Regex BracketRegex = new Regex(@"^([^\)^\(]*)\((.*)\)$", RegexOptions.Compiled, TimeSpan.FromSeconds(1));
        
        public override void OnObjectTypesLoaded(ICraftyAppDefinitions craftyAppDefinitions, ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions)
        {
            base.OnObjectTypesLoaded(craftyAppDefinitions, craftyObjectTypeDefinitions);

            if (!craftyObjectTypeDefinitions.ObjectTypeDefinitions.TryGetValue(ObjectTypeNames.Address, out ObjectTypeDefinition objectTypeDefinition) || objectTypeDefinition.Fields == null)
            {
                return;
            }

            // An indexed group can stand for several field names, and all of them are visited.
            foreach (IndexedFieldName indexedFieldName in GetIndexedFields())
            {
                foreach (FieldName fieldName in indexedFieldName.AllFieldNames)
                {
                    if (!objectTypeDefinition.Fields.TryGetValue(fieldName, out FieldDefinition fieldDefinition))
                    {
                        continue;
                    }

                    ModifyDisplayName(fieldDefinition);
                }
            }
        }

        private IEnumerable<IndexedFieldName> GetIndexedFields()
        {
            yield return FieldNames.Address.Phone;
            yield return FieldNames.Address.Email;
            yield return FieldNames.Address.Fax;
            yield return FieldNames.Address.InstantMessaging;
        }

        private void ModifyDisplayName(FieldDefinition fieldDefinition)
        {
            // Null or empty names are left alone; a name without a trailing bracket group also
            // stays unchanged below.
            if (string.IsNullOrEmpty(fieldDefinition.DisplayName))
            {
                return;
            }

            Match bracketMatch = BracketRegex.Match(fieldDefinition.DisplayName);
            if (bracketMatch.Success)
            {
                // Only take brackets as display name (e.g. "Email (Work)" => "Work"), and use first-letter-to-upper, because some languages display English uppercase over certain translations.
                fieldDefinition.DisplayName = bracketMatch.Groups[2].Value.FirstLetterToUpper();
            }
        }
    }
}
