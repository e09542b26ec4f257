/*
 * Holds a part view model for a form and forwards each lifecycle call straight to it, adding no
 * state of its own. Where the part's method takes a context, the owner form's Context is read at
 * call time, so a later change to the form's context reaches the part.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Parts
{
	public class DirectPartHolder : IPartHolder
	{
		private readonly IFormViewModel _ownerForm;

		public PartViewModel Part { get; }

		public DirectPartHolder(IFormViewModel ownerForm, PartViewModel partViewModel)
		{
			_ownerForm = ownerForm;
			Part = partViewModel;
		}

		public async Task LoadInitialAsync()
		{
			await Part.LoadInitialAsync(_ownerForm.Context);
		}

		public async Task ApplyContext()
		{
			await Part.ApplyContext(_ownerForm.Context);
		}

		public async Task ReloadAsync()
		{
			await Part.ReloadAsync();
		}

		public async Task ContentLoadInitialAsync()
		{
			await Part.ContentLoadInitialAsync(_ownerForm.Context);
		}

		public async Task ContentApplyContextAsync()
		{
			await Part.ContentApplyContextAsync(_ownerForm.Context);
		}

		public void OnUnload()
		{
			Part.OnUnload();
		}
	}
}
