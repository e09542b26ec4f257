using System;

namespace LorleRix.Backend.Interface.Server
{
    /// <summary>
    /// ServerConstraint defines if a given Feature/Module/... is available in a given scenario.
    /// </summary>
    [Flags]
    public enum ServerConstraint
    {
        /// <summary>
        /// The None-constraint is used in case there are no differences based on the server type.
        /// </summary>
        None = 0,

        /// <summary>
        /// The Gw-constraint is used in case a given feature/module is only availabel on Gw-Servers
        /// </summary>
        Gw = 1,

        /// <summary>
        /// The Open-constraint is used in case a given feature is only available on Open-Servers
        /// </summary>
        Open = 2,
    }
}
