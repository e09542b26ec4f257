/*
 * Carries the optional source object and link definition that become the new address's direct
 * ancestor and link.
 */
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.BusinessCard
{
    public class NewAddressFromBusinessCardCommandParameters : CommandParameters
    {
        public ICoreDataObject SourceCoreDataObject { get; set; }
        public ICoreLinkDefinition LinkDefinitionFromSource { get; set; }
    }
}
