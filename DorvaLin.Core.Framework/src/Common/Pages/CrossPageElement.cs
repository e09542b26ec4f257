/*
 * Immutable pairing of an ICrossControl with a CrossPageElementSizing value for its vertical axis,
 * both fixed at construction.
 */
using DorvaLin.Core.Framework.Common.Controls;

namespace DorvaLin.Core.Framework.Common.Pages
{
   public class CrossPageElement
   {
      public ICrossControl Control { get; }
      public CrossPageElementSizing VerticalSizing { get; }

      public CrossPageElement(ICrossControl control, CrossPageElementSizing verticalSizing)
      {
         Control = control;
         VerticalSizing = verticalSizing;
      }
   }
}
