/// <summary>
/// Native callback signatures, each taking a JNI environment and a second pointer first; the trust
/// manager wraps its handlers with three of them.
/// </summary>
internal delegate int _JniMarshal_PPII_I (nint jnienv, nint klass, int p0, int p1);
internal delegate nint _JniMarshal_PPLLL_L (nint jnienv, nint klass, nint p0, nint p1, nint p2);
internal delegate void _JniMarshal_PPLL_V (nint jnienv, nint klass, nint p0, nint p1);
internal delegate void _JniMarshal_PPL_V (nint jnienv, nint klass, nint p0);
internal delegate nint _JniMarshal_PP_L (nint jnienv, nint klass);
