/*
 * Resolves a form definition from a source app id and an intent id, optionally also given a data
 * object.
 */
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Watch.Rendering.Navigation
{
    public interface IWatchTargetFormResolver
    {
        FormDefinition Resolve(string sourceAppId, string intentId);

        FormDefinition Resolve(string sourceAppId, string intentId, ICoreDataObject coreDataObject);
    }
}
