/*
 * Container view model for the search layout that builds its own layouter and copies that
 * layouter's background color onto the owning form. The constructor creates the layouter from the
 * style provider. Initialize sets the default form style and starts listening to BackgroundColor.
 * OnUnload disposes that listener before the base unload runs.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.PicassoSearch
{
	using System;
	using Base.Resource;
	using Framework.Common.Binding;
	using Framework.Form;
	using Framework.Widget.Container;
	using Framework.Widget.Container.Layouter;
	using Framework.WebApp.Styling;
	using Model.Widget.Definition.PicassoSearch;

	public class PicassoSearchLayoutViewModel
		: LayoutableContainerViewModel<IPicassoSearchLayoutDefinition>
	{
		private IDisposable _backgroundColorListener;
		private readonly PicassoSearchLayouter _layouter;

		// Overridden because we directly instantiate the layouter
		// ReSharper disable once NotNullOrRequiredMemberIsNotInitialized
		public override ILayouter Layouter => _layouter;


		public PicassoSearchLayoutViewModel(
			IWebAppPlatformStyleProvider webAppPlatformStyleProvider)
		{
			_layouter = new PicassoSearchLayouter(
				webAppPlatformStyleProvider);
		}

		public override void Initialize()
		{
			base.Initialize();
			OwnerForm.Style = FormStyle.Default;

			// The form background follows the layouter, which switches between single and multiple
			// column colors.
			_backgroundColorListener = PropertyListener.Create(
				_layouter,
				layouter => layouter.BackgroundColor,
				OnBackgroundColorChanged);
		}

		private void OnBackgroundColorChanged()
		{
			// OwnerForm can be null when the color changes. In that case the change is dropped and
			// not applied later.
			if (OwnerForm != null)
			{
				OwnerForm.BackgroundColor = _layouter.BackgroundColor;
			}
		}

		public override void OnUnload()
		{
			// Null-conditional because OnUnload can run without Initialize having created the
			// listener.
			_backgroundColorListener?.Dispose();
			base.OnUnload();
		}
	}
}
