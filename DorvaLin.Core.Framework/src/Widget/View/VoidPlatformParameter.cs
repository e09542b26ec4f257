namespace DorvaLin.Core.Framework.Widget.View
{
    /// <summary>
    /// A placeholder type with no members, for use where a platform parameter type has to be
    /// supplied.
    /// </summary>
    public class VoidPlatformParameter
    {
        public VoidPlatformParameter() { }
    }
}
