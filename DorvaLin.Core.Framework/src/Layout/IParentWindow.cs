/*
 * Internal contract that purges frames whose main form satisfies the given predicate.
 */
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Layout
{
	internal interface IParentWindow
	{
		void PurgeFrames(System.Func<IFormViewModel, bool> mainFormPurgeCondition);
	}
}
