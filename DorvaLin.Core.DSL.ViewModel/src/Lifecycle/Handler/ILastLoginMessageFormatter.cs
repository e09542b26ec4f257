/*
 * Formats a LoginInformationObject into a message string.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    public interface ILastLoginMessageFormatter
    {
        string Format(LoginInformationObject loginInformationObject);
    }
}
