namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// A script object that has no .NET counterpart, carried through native code unchanged so it
    /// can be handed back to the script engine it came from.
    /// </summary>
    public sealed class UnknownObjectValue
    {
        public UnknownObjectValue(object internalObject)
        {
            InternalObject = internalObject;
        }

        public object InternalObject { get; }
    }
}
