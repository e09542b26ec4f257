/*
 * Internal contract for a single parameterless asynchronous migration step.
 */
namespace DorvaLin.CrossApp.Core.Session.Storage
{
    using System.Threading.Tasks;

    interface ISessionMigrator
    {
        Task MigrateAsync();
    }
}
