/*
 * Maps short icon keys used by calendar records to resolution-specific icon names, then loads
 * those names into images held under the same keys. The static constructor builds the name map
 * once, using services resolved through IOC and the device's display resolution. LoadImages turns
 * each name into an image through the supplied factory and sets Initialized. Renderers index
 * CachedImages by key, so LoadImages must run before any record that carries icons is drawn.
 */
namespace DorvaLin.Core.Drawing.Calendar
{
using System.Collections.Generic;
using Base;
using Base.Interface;
using Base.Interface.DeviceInfo;
using Interface;
using NGraphics;

public static class CalendarIconCache
{
    public static Dictionary<string, string> NormalizedIconPaths { get; }

    public static Dictionary<string, IImage> CachedImages { get; }

    public static bool Initialized { get; private set; }

    /// <summary>
    /// Runs on first access to any member. Both services must therefore be registered in IOC by
    /// then. Only these eight keys can ever be loaded.
    /// </summary>
    static CalendarIconCache()
    {
        NormalizedIconPaths = new Dictionary<string, string>();
        CachedImages = new Dictionary<string, IImage>();
        var iconNameProvider = IOC.Construct<IResolutionDependentIconNameProvider>();
        DisplayResolutionClass displayResolution = IOC.Construct<IDeviceInfoProvider>().GetDisplayResolutionScale();
        NormalizedIconPaths.Add("private", iconNameProvider.GetIconNameByResolution("calendar_icon_private", displayResolution));
        NormalizedIconPaths.Add("confidential", iconNameProvider.GetIconNameByResolution("calendar_icon_confidential", displayResolution));
        NormalizedIconPaths.Add("away", iconNameProvider.GetIconNameByResolution("calendar_icon_out_of_office", displayResolution));
        NormalizedIconPaths.Add("approved_holiday", iconNameProvider.GetIconNameByResolution("calendar_icon_holiday", displayResolution));
        NormalizedIconPaths.Add("pending_holiday", iconNameProvider.GetIconNameByResolution("calendar_icon_pending_holiday", displayResolution));
        NormalizedIconPaths.Add("phonecall", iconNameProvider.GetIconNameByResolution("calendar_icon_phonecall", displayResolution));
        NormalizedIconPaths.Add("external_participant", iconNameProvider.GetIconNameByResolution("calendar_icon_external_participant", displayResolution));
        NormalizedIconPaths.Add("recurring_appointment", iconNameProvider.GetIconNameByResolution("calendar_icon_recurring_appointment", displayResolution));
    }

    /// <summary>
    /// Keys already present in CachedImages are skipped, so a repeated call creates images only for
    /// missing keys. Initialized is set after the loop finishes.
    /// </summary>
    public static void LoadImages(ICrossImageFactory crossImageFactory)
    {
        foreach (var iconPathPair in NormalizedIconPaths)
        {
            if (CachedImages.ContainsKey(iconPathPair.Key))
            {
                continue;
            }

            var image = crossImageFactory.CreateRenderableImage(iconPathPair.Value);
            CachedImages.Add(iconPathPair.Key, image);
        }

        Initialized = true;
    }
}
}
