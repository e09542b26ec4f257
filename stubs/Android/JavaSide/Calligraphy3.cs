// Stand-in for the Java side of the Calligraphy 3 library (io.github.inflationx.calligraphy3) that JavaInterop binds:
// the members the app calls, written in C# for the stand-in's Java side (Runtime/JavaSide.cs). Fonts are not drawn here.
using Android.Runtime;

namespace Android.JavaSide.Calligraphy3
{
    // The font settings that the interceptor applies to inflated text views.
    [JavaClass("io/github/inflationx/calligraphy3/CalligraphyConfig")]
    internal sealed class CalligraphyConfig
    {
        public CalligraphyConfig(string fontPath, int attrId)
        {
            FontPath = fontPath;
            AttrId = attrId;
        }

        public string FontPath { get; }

        public int AttrId { get; }
    }

    [JavaClass("io/github/inflationx/calligraphy3/CalligraphyConfig$Builder")]
    internal sealed class CalligraphyConfigBuilder
    {
        // INVALID_ATTR_ID: no attribute names the font path until one is set.
        string _fontPath;
        int _attrId = -1;

        [JavaMember("()V")]
        public CalligraphyConfigBuilder()
        {
        }

        [JavaMember("setDefaultFontPath.(Ljava/lang/String;)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;")]
        public CalligraphyConfigBuilder SetDefaultFontPath(string defaultFontAssetPath)
        {
            _fontPath = defaultFontAssetPath;
            return this;
        }

        [JavaMember("setFontAttrId.(I)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;")]
        public CalligraphyConfigBuilder SetFontAttrId(int fontAssetAttrId)
        {
            _attrId = fontAssetAttrId;
            return this;
        }

        [JavaMember("build.()Lio/github/inflationx/calligraphy3/CalligraphyConfig;")]
        public CalligraphyConfig Build()
        {
            return new CalligraphyConfig(_fontPath, _attrId);
        }
    }

    [JavaClass("io/github/inflationx/calligraphy3/CalligraphyInterceptor")]
    internal sealed class CalligraphyInterceptor
    {
        readonly CalligraphyConfig _config;

        [JavaMember("(Lio/github/inflationx/calligraphy3/CalligraphyConfig;)V")]
        public CalligraphyInterceptor(CalligraphyConfig calligraphyConfig)
        {
            _config = calligraphyConfig ?? throw new Java.Lang.NullPointerException("calligraphyConfig");
        }
    }
}
