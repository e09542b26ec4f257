/*
 * Extends the read-only form container with setters for visibility, ratio and loading while
 * hidden. An internal variant also assigns the form, with flags saying whether it was preloaded or
 * kept from a previous frame.
 */
using System.ComponentModel;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Layout
{
	public interface ILayoutableFormContainer : IFormContainer, IBaseViewModel, INotifyPropertyChanged
	{
		void SetVisible(bool visible);
		void SetRatio(float ratio);

		void SetShouldLoadWhenHidden(bool shouldLoadWhenHidden);
	}

	internal interface IManageableFormContainer : ILayoutableFormContainer, IFormContainer
	{
		void SetForm(IFormViewModel formViewModel, bool isFormPreloaded, bool isKeptForm);
	}
}
