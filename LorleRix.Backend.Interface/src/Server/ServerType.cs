/*
 * Names the two server kinds, Gw and Open, with default values 0 and 1.
 */
using VelreRa.Util;

namespace LorleRix.Backend.Interface.Server
{
    public enum ServerType
    {
        Gw,
        Open
    }
}
