using System;
using System.Windows.Input;
using System.Text.RegularExpressions;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
	public class MassDataListItemViewModel : ListItemViewModel<ICoreDataObject>
	{
		/// <summary>
		/// Matches a caption that starts with "* " and ends with " *", e.g. "* Hidden *". A bare "*
		/// *" does not match, because the middle needs the space on each side.
		/// </summary>
		static readonly Regex NoAccessRegex = new Regex("^\\* .* \\*$");

		private readonly SummaryValues _summaryValues;

		#region Public Properties

		public override string Caption 
		{
			get 
			{
				return this._summaryValues.Caption ?? string.Empty;
			}
		}

		public override string Description 
		{
			get 
			{
				return this._summaryValues.Description ?? string.Empty;
			}
		}

		public override bool Selectable 
		{
			get { return true; }
		}

		public override bool NavigatesForward { get; }

		/// <summary>
		/// Whether tapping the row opens the record; the views show the arrow and enable the row by it.
		/// </summary>
		public virtual bool IsNavigatable => NavigatesForward;

		public bool Deactivated { get; }

		/// <summary>
		/// If this is a record that the current user has no access to.
		/// </summary>
		public virtual bool IsNoAccessRecord
		{
			get { return this.CheckIsNoAccessRecord(); }
		}

		/// <summary>
		/// Command that is executed instead of the default item selection command if specified.
		/// </summary>
		public virtual ICommand CustomCommand {
			get { return null; }
		}

		#endregion
		#region Constructor

		public MassDataListItemViewModel(
			ICoreDataObject coreDataObject,
			SummaryConfiguration summaryConfiguration,
			IImageProviders imageProviders,
			bool navigatesForward) : base(coreDataObject)
		{
			this.Object = coreDataObject;

			// With a null object, Icon stays unset and Deactivated stays false, and the caption
			// and description fall back to empty strings.
			if (coreDataObject == null)
			{
				this._summaryValues = SummaryValues.Empty;
			}
			else
			{
				// Without a summary configuration, the object's default summary is used.
				this._summaryValues = summaryConfiguration == null
					? coreDataObject.GenerateSummary()
					: coreDataObject.GenerateSummary(summaryConfiguration);

				this.Icon = imageProviders?.GetIconImage(this._summaryValues.Icon, IconImageOptions.Default);
				this.Deactivated = this._summaryValues.Deactivated;
			}

			this.NavigatesForward = navigatesForward;
		}

		#endregion
		#region Check Method

		private bool CheckIsNoAccessRecord()
		{
			// Checking for null or empty first keeps Match from getting a null caption.
			// Empty-summary items therefore never count as no-access.
			return !string.IsNullOrEmpty(this._summaryValues.Caption) &&
				NoAccessRegex.Match(this._summaryValues.Caption).Success;
		}

		#endregion
	}
}
