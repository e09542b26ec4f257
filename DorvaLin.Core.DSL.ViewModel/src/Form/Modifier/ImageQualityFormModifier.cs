using VelreRa.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
	/// <summary>
	///     Adds an <see cref="ImageQualityDefinition" /> widget into forms for new images, which are displayed in DocumentPackage creation.
	///     Allows the changing of image-quality and thus the image size
	/// </summary>
	[FormModifier]
	public class ImageQualityFormModifier : FormModifier
	{
		private readonly IWidgetViewModelFactory _widgetViewModelFactory;

		public ImageQualityFormModifier(IWidgetViewModelFactory widgetViewModelFactory)
		{
			_widgetViewModelFactory = widgetViewModelFactory;
		}

		/// <inheritdoc />
		public override void OnAfterFormCreated(IFormViewModel formViewModel)
		{
			if (IsNewImageForm(formViewModel))
			{
				AddImageQualityFieldWidget(formViewModel);
			}
		}

		private bool IsNewImageForm(IFormViewModel formViewModel)
		{
			// Only document record forms in edit mode can be new images.
			if (formViewModel.Mode != FormState.Edit || !formViewModel.IsRecordForm(ObjectTypeNames.Document))
			{
				return false;
			}

			if (!(formViewModel.GetCoreDataObjectFromRecordForm()?.WrappedDataObject is SavingDataObject savingDataObject))
			{
				return false;
			}

			// A set GGUID means the document already exists, so only unsaved documents get the
			// quality chooser.
			if (savingDataObject.GGUID != null)
			{
				return false;
			}

			// Only file-backed streams that report an image qualify; other stream providers are
			// skipped.
			if (!(savingDataObject.StreamProvider is IFileStreamProvider streamProvider))
			{
				return false;
			}

			if (!streamProvider.ContainsImage)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		///     Adds an image quality widget to the current form ViewModel. Added at first inside root container
		/// </summary>
		/// <param name="formViewModel"></param>
		private void AddImageQualityFieldWidget(IFormViewModel formViewModel)
		{
			ImageQualityDefinition definition = new ImageQualityDefinition();

			WidgetViewModel widgetViewModel = _widgetViewModelFactory.CreateWidgetViewModel(definition, formViewModel);
			// A null view model from the factory means nothing is added.
			if (widgetViewModel == null)
			{
				return;
			}

			// Position 0 puts the chooser first in the root container; the result is ignored, so
			// forms without a usable container simply get no chooser.
			AddWidgetToRootContainer(formViewModel, widgetViewModel, 0);
		}
	}
}
