/*
 * Internal tab contract that adds a state update for selection and closability and purges frames
 * by a main-form condition.
 */
using System;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Layout
{
	interface IManageableTab : IManipulableTab
	{
		void UpdateState(bool isSelected, bool canClose);

		void PurgeFrames(Func<IFormViewModel, bool> mainFormPurgeCondition, LayoutInfo layoutInfo);
	}
}
