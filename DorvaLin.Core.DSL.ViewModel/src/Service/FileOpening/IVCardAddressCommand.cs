/*
 * Pairs a command definition with its parameters for creating an address from a vCard, and lets a
 * parent company be set.
 */
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
    public interface IVCardAddressCommand
    {
        CommandDefinition Definition { get; }
        CommandParameters Parameters { get; }

        void SetParentCompanyCoreDataObject(ICoreDataObject coreDataObject);
    }
}
