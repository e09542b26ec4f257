/*
 * Adds to IFrame layoutable access to a column's form container and a setter for the main column.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.Framework.Layout
{
	public interface ILayoutableFrame : IFrame
	{
		ILayoutableFormContainer GetLayoutableFormContainer(int columnIndex);
		void SetMainColumn(int mainColumn);
	}
}
