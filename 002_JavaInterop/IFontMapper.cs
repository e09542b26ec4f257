using Android.Runtime;

namespace NorraNo.Calligraphy
{
    // Binding of io.github.norrano.calligraphy3.FontMapper, which the config builder takes and hands out.
    [Register("io/github/norrano/calligraphy3/FontMapper", "", "NorraNo.Calligraphy.IFontMapperInvoker")]
    public interface IFontMapper : IJavaObject
    {
    }
}
