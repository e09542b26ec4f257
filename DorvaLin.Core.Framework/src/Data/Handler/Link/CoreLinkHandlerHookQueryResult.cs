/*
 * Outcome of a link handler hook query: either the shared Allow instance, or a new Deny result
 * with an optional reason text. The private constructor limits results to these two.
 */
namespace DorvaLin.Core.Framework.Data.Handler.Link {
	public class CoreLinkHandlerHookQueryResult {
		public static CoreLinkHandlerHookQueryResult Allow { get; } = new CoreLinkHandlerHookQueryResult(true);

		public static CoreLinkHandlerHookQueryResult Deny(string reason = null) => new CoreLinkHandlerHookQueryResult(false, reason);

		public bool Allowed { get; }
		public string Reason { get; }

		private CoreLinkHandlerHookQueryResult(bool allowed, string reason = null) {
			Allowed = allowed;
			Reason = reason;
		}
	}
}
