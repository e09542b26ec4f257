using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.Android.Core.Platform
{
    /// <summary>
    /// On Android the resource system picks the density variant of a drawable itself, so an icon keeps its name at
    /// every resolution class.
    /// </summary>
    public class ResolutionDependentIconNameProvider : IResolutionDependentIconNameProvider
    {
        public string GetIconNameByResolution(string iconName, DisplayResolutionClass displayResolutionClass)
        {
            return iconName;
        }
    }
}
