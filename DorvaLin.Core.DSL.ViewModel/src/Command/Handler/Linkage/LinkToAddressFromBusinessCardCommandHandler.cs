/*
 * Handles the command that creates a linked address from a scanned business card, reusing the
 * inherited new-address-from-card flow. Execution is refused when the link search form's
 * parameters forbid creating records. Instead of opening the scanner itself, it dismisses the
 * source form with a result that requests the card scanner and carries this command's id.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
	/// <summary>
	/// Logic for creating a linked address from the business card result scan
	/// </summary>
	[HandlerForCommand("smartdesign.address.new_linked_from_businesscard")]
	public class LinkToAddressFromBusinessCardCommandHandler : NewAddressFromBusinessCardCommandHandler
	{
		#region Constructors

		/// <summary>
		/// Passes every dependency unchanged to the base handler and keeps no state of its own.
		/// </summary>
		public LinkToAddressFromBusinessCardCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IWindowManager windowManager, IFeatureSet featureSet, ICardScannerOpeningService cardScannerOpeningService,
			ICreateAddressFromVCardHelper createAddressFromVCardHelper)
			: base(objectTypeDefinitionRepository, windowManager, featureSet, cardScannerOpeningService, createAddressFromVCardHelper)
		{
		}

		#endregion

		#region Overridden Methods

		protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
		{
			// Check if the link search form even allows to create any new records first
			LinkSearchFormParameters linkSearchFormParameters = sourceForm?.Parameters?.GetCustomParameter<LinkSearchFormParameters>();
			// Missing parameters fall through to the base check, so only an explicit AllowCreate
			// of false blocks the command.
			if (linkSearchFormParameters != null && !linkSearchFormParameters.AllowCreate)
				return false;

			return base.IsExecutable(sourceForm, sourceWidget);
		}
		/// <summary>
		/// The scanner request is sent as the form's dismiss result, with Definition.Id naming this
		/// command in the opening parameters.
		/// </summary>
		protected override void OpenCardScanner(IFormViewModel sourceForm)
		{

			// Perform
			sourceForm.DismissAsync(new OpenCardScannerModalFormResult()
			{
				OpeningParameters = new CardScannerOpeningParameters()
				{
					Command = base.Definition.Id
				}
			});
		}

		#endregion
	}
}
