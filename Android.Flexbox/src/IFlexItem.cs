/*
 * Declares the managed view of a Java interface so that .NET code can read and write an item's
 * flex layout settings through a Java object. Each property accessor carries a Register attribute
 * that pairs it with a Java method name and a JNI signature. The attribute also names the handler
 * on IFlexItemInvoker that the Android runtime uses to route calls between the two sides. Settable
 * properties come as getter and setter pairs, while the six margin properties expose only getters.
 */
using System;

namespace Android.Flexbox
{
	/// <summary>
	/// The first argument is the Java type name in slash form, and the third names the invoker type
	/// that wraps a Java object implementing it. Renaming that type or this interface without
	/// updating the string would break the lookup. Implementers must also satisfy IParcelable and
	/// IJavaPeerable, so each one is backed by a Java peer.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/flexbox/FlexItem", "", "Android.Flexbox.IFlexItemInvoker")]
	internal interface IFlexItem : global::Android.OS.IParcelable, global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// In the signatures, "()I" is a no-argument method returning a Java int and "(I)V" takes
		/// an int and returns void. The C# int type has to match these descriptors; changing it to
		/// long would no longer match the Java method.
		/// </summary>
		int AlignSelf {
			[global::Android.Runtime.Register ("getAlignSelf", "()I", "GetGetAlignSelfHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setAlignSelf", "(I)V", "GetSetAlignSelf_IHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}

		/// <summary>
		/// Uses the F descriptor, so values cross as Java floats rather than ints, unlike the size
		/// and order properties.
		/// </summary>
		float FlexBasisPercent {
			[global::Android.Runtime.Register ("getFlexBasisPercent", "()F", "GetGetFlexBasisPercentHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setFlexBasisPercent", "(F)V", "GetSetFlexBasisPercent_FHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}

		float FlexGrow {
			[global::Android.Runtime.Register ("getFlexGrow", "()F", "GetGetFlexGrowHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setFlexGrow", "(F)V", "GetSetFlexGrow_FHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}

		float FlexShrink {
			[global::Android.Runtime.Register ("getFlexShrink", "()F", "GetGetFlexShrinkHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setFlexShrink", "(F)V", "GetSetFlexShrink_FHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}

		int Height {
			[global::Android.Runtime.Register ("getHeight", "()I", "GetGetHeightHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setHeight", "(I)V", "GetSetHeight_IHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}

		/// <summary>
		/// The margin properties have no setter entry, so assigning them through this interface
		/// does not compile.
		/// </summary>
		int MarginBottom {
			[global::Android.Runtime.Register ("getMarginBottom", "()I", "GetGetMarginBottomHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
		}

		int MarginEnd {
			[global::Android.Runtime.Register ("getMarginEnd", "()I", "GetGetMarginEndHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
		}

		int MarginLeft {
			[global::Android.Runtime.Register ("getMarginLeft", "()I", "GetGetMarginLeftHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
		}

		int MarginRight {
			[global::Android.Runtime.Register ("getMarginRight", "()I", "GetGetMarginRightHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
		}

		int MarginStart {
			[global::Android.Runtime.Register ("getMarginStart", "()I", "GetGetMarginStartHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
		}

		int MarginTop {
			[global::Android.Runtime.Register ("getMarginTop", "()I", "GetGetMarginTopHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
		}

		int MaxHeight {
			[global::Android.Runtime.Register ("getMaxHeight", "()I", "GetGetMaxHeightHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setMaxHeight", "(I)V", "GetSetMaxHeight_IHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}

		int MaxWidth {
			[global::Android.Runtime.Register ("getMaxWidth", "()I", "GetGetMaxWidthHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setMaxWidth", "(I)V", "GetSetMaxWidth_IHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}

		int MinHeight {
			[global::Android.Runtime.Register ("getMinHeight", "()I", "GetGetMinHeightHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setMinHeight", "(I)V", "GetSetMinHeight_IHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}

		int MinWidth {
			[global::Android.Runtime.Register ("getMinWidth", "()I", "GetGetMinWidthHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setMinWidth", "(I)V", "GetSetMinWidth_IHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}

		/// <summary>
		/// Handler names follow a pattern of Get plus the Java method name, and setter handlers add
		/// a suffix such as _I that repeats the parameter descriptor, so a type change must update
		/// both the signature and the suffix.
		/// </summary>
		int Order {
			[global::Android.Runtime.Register ("getOrder", "()I", "GetGetOrderHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setOrder", "(I)V", "GetSetOrder_IHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}

		int Width {
			[global::Android.Runtime.Register ("getWidth", "()I", "GetGetWidthHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setWidth", "(I)V", "GetSetWidth_IHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}

		/// <summary>
		/// The Java getter is named isWrapBefore rather than getWrapBefore, and "()Z" marks a Java
		/// boolean, which maps to C# bool.
		/// </summary>
		bool WrapBefore {
			[global::Android.Runtime.Register ("isWrapBefore", "()Z", "GetIsWrapBeforeHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			get;
			[global::Android.Runtime.Register ("setWrapBefore", "(Z)V", "GetSetWrapBefore_ZHandler:Android.Flexbox.IFlexItemInvoker, Google.Flexbox.Android")]
			set;
		}
	}
}
