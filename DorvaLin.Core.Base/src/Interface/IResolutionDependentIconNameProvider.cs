/*
 * Turns an icon name and a display resolution class into the icon name to load for that
 * resolution.
 */
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.Core.Base.Interface
{
    public interface IResolutionDependentIconNameProvider
    {
        string GetIconNameByResolution(string iconName, DisplayResolutionClass displayResolutionClass);
    }
}
