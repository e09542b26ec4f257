/*
 * Describes a link-typed value. It exposes its link definition and target object type, loads the
 * current link and a per-link summary asynchronously, changes the target through calls that return
 * a CoreLinkChangeResult, and offers a Changed event.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Summaries;

namespace DorvaLin.Core.Framework.Data.ValueType
{
	public interface ILinkValue : IComplexValue
	{
		ICoreLinkDefinition LinkDefinition { get; }
		ObjectType TargetObjectType { get; }

		Task<ICoreLink> GetLinkAsync();
		Task<CoreLinkChangeResult> SetLinkTargetAsync(ICoreDataObject targetCoreDataObject);
		Task<CoreLinkChangeResult> ReplaceLinkTargetAsync(ICoreLink oldLink, ICoreDataObject newTargetCoreDataObject);

		/// <summary>
		/// Removal is synchronous and split into a check and an action, unlike the Task-returning
		/// set and replace calls above.
		/// </summary>
		bool CanRemoveLink(ICoreLink link);
		bool RemoveLink(ICoreLink link);

		Task<SummaryValues> GetSummaryAsync(ICoreLink link);

		event CoreLinkChangedEventHandler Changed;
	}
}
