/*
 * Delegate for awaitable form event handlers; the in modifier makes it contravariant, so a handler
 * for a base event type fits a derived one.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Form.Events
{
	public delegate Task FormEventHandler<in TFormEvent>(TFormEvent formEvent) where TFormEvent : FormEvent;
}
