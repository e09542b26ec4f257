/*
 * A plain holder for an active flag and named boolean sub-options.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Base.Setting.Value
{

    public class CockpitSectionSetting
    {
        public bool IsActive { get; set; }

        public Dictionary<string, bool> SubOptions { get; set; } = new();
    }
}
