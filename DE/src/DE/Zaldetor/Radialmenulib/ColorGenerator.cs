/*
 * Exposes a Java interface to .NET code; the Register attributes tie the interface and its one int
 * getter to their Java names, routing calls through the invoker type they name.
 */
using Android.Runtime;

namespace DE.Zaldetor.Radialmenulib
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='de.zaldetor.radialmenulib']/interface[@name='ColorGenerator']"
	[Register ("de/zaldetor/radialmenulib/ColorGenerator", "", "DE.Zaldetor.Radialmenulib.IColorGeneratorInvoker")]
	public interface IColorGenerator : IJavaObject
	{

		int NextColor {
			// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/interface[@name='ColorGenerator']/method[@name='getNextColor' and count(parameter)=0]"
			[Register ("getNextColor", "()I", "GetGetNextColorHandler:DE.Zaldetor.Radialmenulib.IColorGeneratorInvoker, AndroidRadialMenu")]
			get;
		}

	}
}
