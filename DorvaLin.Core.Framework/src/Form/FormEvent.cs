/*
 * Lifecycle events a form can report: loading, dismissing and dismissed.
 */
namespace DorvaLin.Core.Framework.Form
{
   public enum FormEvent
   {
      Loading,
      Dismissing,
      Dismissed
   }
}
