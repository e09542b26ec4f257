namespace System.Runtime.CompilerServices
{
    // Work around for C# 9.0
    public class IsExternalInit
    {
    }
}
