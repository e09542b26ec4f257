/// <summary>
/// The JNI marshal delegate shapes that this binding's handlers use; each must match its registered
/// Java method's JNI signature exactly, argument for argument.
/// </summary>
internal delegate int _JniMarshal_PP_I (nint jnienv, nint klass);
internal delegate nint _JniMarshal_PP_L (nint jnienv, nint klass);
internal delegate bool _JniMarshal_PP_Z (nint jnienv, nint klass);
internal delegate void _JniMarshal_PPL_V (nint jnienv, nint klass, nint p0);
internal delegate nint _JniMarshal_PPLI_L (nint jnienv, nint klass, nint p0, int p1);
internal delegate nint _JniMarshal_PPLL_L (nint jnienv, nint klass, nint p0, nint p1);
internal delegate nint _JniMarshal_PPLLI_L (nint jnienv, nint klass, nint p0, nint p1, int p2);
internal delegate nint _JniMarshal_PPLLL_L (nint jnienv, nint klass, nint p0, nint p1, nint p2);
internal delegate nint _JniMarshal_PPLLLI_L (nint jnienv, nint klass, nint p0, nint p1, nint p2, int p3);
internal delegate nint _JniMarshal_PPLLLL_L (nint jnienv, nint klass, nint p0, nint p1, nint p2, nint p3);
