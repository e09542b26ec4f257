/*
 * Control holding a replaceable sequence of child controls.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Controls.Panel
{
    public interface ICrossContainerControl : ICrossControl
    {
        IEnumerable<ICrossControl> Children { get; set; }
    }
}
