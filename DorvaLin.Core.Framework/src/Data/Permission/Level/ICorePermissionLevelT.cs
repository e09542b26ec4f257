/*
 * Adds the nullable backend level, visible only inside this assembly; the struct constraint is
 * what allows the nullable form.
 */
namespace DorvaLin.Core.Framework.Data.Permission.Level
{
    public interface ICorePermissionLevel<TBackendLevel> : ICorePermissionLevel where TBackendLevel : struct
    {
        internal TBackendLevel? BackendLevel { get; }
    }
}
