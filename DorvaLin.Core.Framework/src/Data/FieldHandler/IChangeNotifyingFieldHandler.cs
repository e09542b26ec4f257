/*
 * Internal field handler that also exposes a Changed event to listeners.
 */
using System;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
	internal interface IChangeNotifyingFieldHandler : IFieldHandler
	{
		event EventHandler Changed;
	}
}
