/*
 * Translates permission enums between the core data model and the script-facing model, with one
 * extension method per direction for owner type, direct permission level and external (foreign
 * access) level. Each method is a switch with one case per mapped member and returns null for
 * anything else, so every result is nullable and callers must handle values that have no
 * counterpart. Each pair is case-for-case inverse, so a round trip of a mapped member returns the
 * starting value, and a member added to one enum needs a case in both directions.
 */
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;

namespace DorvaLin.Core.Framework.Scripting.Permission
{
    internal static class ScriptPermissionExtensions
    {
        /// <summary>
        /// Maps User, Group and Resource to their upper-case script names. Any other owner type
        /// gives null, which ScriptPermissionOwner turns into a missing type name and a filter that
        /// matches nothing.
        /// </summary>
        public static ScriptPermissionOwnerType? ToScriptPermissionOwnerType(this CorePermissionOwnerType type)
        {
            switch (type)
            {
                case CorePermissionOwnerType.User:
                    return ScriptPermissionOwnerType.USER;
                case CorePermissionOwnerType.Group:
                    return ScriptPermissionOwnerType.GROUP;
                case CorePermissionOwnerType.Resource:
                    return ScriptPermissionOwnerType.RESOURCE;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Inverse of the method above. A cast integer that names no script owner type, such as
        /// (ScriptPermissionOwnerType)99, falls to default and gives null.
        /// </summary>
        public static CorePermissionOwnerType? ToCorePermissionOwnerType(this ScriptPermissionOwnerType type)
        {
            switch (type)
            {
                case ScriptPermissionOwnerType.USER:
                    return CorePermissionOwnerType.User;
                case ScriptPermissionOwnerType.GROUP:
                    return CorePermissionOwnerType.Group;
                case ScriptPermissionOwnerType.RESOURCE:
                    return CorePermissionOwnerType.Resource;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Direct levels have six cases, from READ up to FULL_ACCESS, with no private, confidential
        /// or unrestricted steps.
        /// </summary>
        public static ScriptDirectPermissionLevel? ToScriptDirectPermissionLevel(this CoreDirectPermissionLevelType type)
        {
            switch (type)
            {
                case CoreDirectPermissionLevelType.Read:
                    return ScriptDirectPermissionLevel.READ;
                case CoreDirectPermissionLevelType.Duplicate:
                    return ScriptDirectPermissionLevel.DUPLICATE;
                case CoreDirectPermissionLevelType.Move:
                    // Move is exposed to scripts as READ_CHANGE_TIMES, not under its own name, and
                    // the reverse method maps it back, so scripts must use that name for this
                    // level.
                    return ScriptDirectPermissionLevel.READ_CHANGE_TIMES;
                case CoreDirectPermissionLevelType.Edit:
                    return ScriptDirectPermissionLevel.EDIT;
                case CoreDirectPermissionLevelType.Delete:
                    return ScriptDirectPermissionLevel.DELETE;
                case CoreDirectPermissionLevelType.FullAccess:
                    return ScriptDirectPermissionLevel.FULL_ACCESS;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Inverse of ToScriptDirectPermissionLevel, case for case; script values without a case
        /// give null.
        /// </summary>
        public static CoreDirectPermissionLevelType? ToCoreDirectPermissionLevelType(this ScriptDirectPermissionLevel type)
        {
            switch (type)
            {
                case ScriptDirectPermissionLevel.READ:
                    return CoreDirectPermissionLevelType.Read;
                case ScriptDirectPermissionLevel.DUPLICATE:
                    return CoreDirectPermissionLevelType.Duplicate;
                case ScriptDirectPermissionLevel.READ_CHANGE_TIMES:
                    return CoreDirectPermissionLevelType.Move;
                case ScriptDirectPermissionLevel.EDIT:
                    return CoreDirectPermissionLevelType.Edit;
                case ScriptDirectPermissionLevel.DELETE:
                    return CoreDirectPermissionLevelType.Delete;
                case ScriptDirectPermissionLevel.FULL_ACCESS:
                    return CoreDirectPermissionLevelType.FullAccess;
                default:
                    return null;
            }
        }

        /// <summary>
        /// External levels have eight cases. They have PRIVATE and CONFIDENTIAL besides the shared
        /// read-to-delete steps, and UNRESTRICTED in place of FULL_ACCESS.
        /// </summary>
        public static ScriptExternalPermissionLevel? ToScriptExternalPermissionLevel(this CoreForeignAccessPermissionLevelType type)
        {
            switch (type)
            {
                case CoreForeignAccessPermissionLevelType.Private:
                    return ScriptExternalPermissionLevel.PRIVATE;
                case CoreForeignAccessPermissionLevelType.Confidential:
                    return ScriptExternalPermissionLevel.CONFIDENTIAL;
                case CoreForeignAccessPermissionLevelType.Read:
                    return ScriptExternalPermissionLevel.READ;
                case CoreForeignAccessPermissionLevelType.Duplicate:
                    return ScriptExternalPermissionLevel.DUPLICATE;
                case CoreForeignAccessPermissionLevelType.Move:
                    // The same renaming as for direct levels applies: Move becomes
                    // READ_CHANGE_TIMES.
                    return ScriptExternalPermissionLevel.READ_CHANGE_TIMES;
                case CoreForeignAccessPermissionLevelType.Edit:
                    return ScriptExternalPermissionLevel.EDIT;
                case CoreForeignAccessPermissionLevelType.Delete:
                    return ScriptExternalPermissionLevel.DELETE;
                case CoreForeignAccessPermissionLevelType.Unrestricted:
                    return ScriptExternalPermissionLevel.UNRESTRICTED;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Inverse of ToScriptExternalPermissionLevel, returning null for unmapped values; its name
        /// ends in Level rather than LevelType, unlike the direct-level counterpart.
        /// </summary>
        public static CoreForeignAccessPermissionLevelType? ToCoreForeignAccessPermissionLevel(this ScriptExternalPermissionLevel type)
        {
            switch (type)
            {
                case ScriptExternalPermissionLevel.PRIVATE:
                    return CoreForeignAccessPermissionLevelType.Private;
                case ScriptExternalPermissionLevel.CONFIDENTIAL:
                    return CoreForeignAccessPermissionLevelType.Confidential;
                case ScriptExternalPermissionLevel.READ:
                    return CoreForeignAccessPermissionLevelType.Read;
                case ScriptExternalPermissionLevel.DUPLICATE:
                    return CoreForeignAccessPermissionLevelType.Duplicate;
                case ScriptExternalPermissionLevel.READ_CHANGE_TIMES:
                    return CoreForeignAccessPermissionLevelType.Move;
                case ScriptExternalPermissionLevel.EDIT:
                    return CoreForeignAccessPermissionLevelType.Edit;
                case ScriptExternalPermissionLevel.DELETE:
                    return CoreForeignAccessPermissionLevelType.Delete;
                case ScriptExternalPermissionLevel.UNRESTRICTED:
                    return CoreForeignAccessPermissionLevelType.Unrestricted;
                default:
                    return null;
            }
        }
    }
}
