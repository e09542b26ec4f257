/*
 * Tags a class with header key/value pairs, several allowed per class, handing both strings to the
 * base pair attribute.
 */
using System;

namespace LorleRix.Backend.Rest.Attributes
{
	/// <summary>
	/// http://docs.aspnetboilerplate.com/en/tmp/articles/how-to-set-a-custom-request-header-while-using-appservice-proxy/
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class HttpHeaderAttribute : StringPairAttribute
	{
		#region Constructors

		/// <summary>
		/// Value defaults to empty, so a header can be declared by key alone.
		/// </summary>
		public HttpHeaderAttribute(string key, string value = "") : base(key, value)
		{
		}

		#endregion
	}
}
