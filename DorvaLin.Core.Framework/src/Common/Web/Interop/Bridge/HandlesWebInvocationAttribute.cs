/*
 * Two attributes that each store one web method name passed to their constructor; no
 * AttributeUsage is declared, so both fall back to the default targets.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Web.Interop.Bridge
{
	public class HandlesWebInvocationAttribute : Attribute
	{
		public string MethodNameExposedToWeb { get; }

		public HandlesWebInvocationAttribute(string methodNameExposedToWeb)
		{
			MethodNameExposedToWeb = methodNameExposedToWeb;
		}
	}

	public class InvokesWebMethodAttribute : Attribute
	{
		public string WebMethodName { get; }

		public InvokesWebMethodAttribute(string webMethodName)
		{
			WebMethodName = webMethodName;
		}
	}
}
