using System;
using System.Text;

namespace ImTools
{
    /// <summary>Encapsulates printing</summary>
    public interface IPrintable
    {
        /// <summary>Custom printer.</summary>
        /// <param name="s">Target string builder to append to.</param> <param name="printer">Printer to use for printing children objects if any.</param>
        StringBuilder Print(StringBuilder s, Func<StringBuilder, object, StringBuilder> printer);
    }
}
