using Android.Runtime;

namespace Inflationx.Calligraphy
{
    // Binding of io.github.inflationx.calligraphy3.FontMapper, which the config builder takes and hands out.
    [Register("io/github/inflationx/calligraphy3/FontMapper", "", "Inflationx.Calligraphy.IFontMapperInvoker")]
    public interface IFontMapper : IJavaObject
    {
    }
}
