/*
 * Format turns a LoginInformationObject into a string.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    public interface ILastLoginMessageFormatter
    {
        string Format(LoginInformationObject loginInformationObject);
    }
}
