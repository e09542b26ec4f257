/*
 * One contact row in the import selector. It shows name and company, and carries a selection flag
 * that reports every assignment through IsSelectedChanged, so the owning selector can recompute
 * its totals.
 */
using System;
using DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport;
using DorvaLin.Core.DSL.ViewModel.Widget.List;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.AddressImport
{
    public class ContactsSelectorItemViewModel : ListItemViewModel<ImportContactShortInfo>
    {
        public event EventHandler IsSelectedChanged;

        private bool _isSelected;
        
        public ContactsSelectorItemViewModel(ImportContactShortInfo contactShortInfo, bool isSelected)
            : base(contactShortInfo)
        {
            IsSelected = isSelected;
        }
        
        /// <summary>
        /// Without a full name, the company becomes the caption and Description returns empty, so
        /// the company is not shown twice. For example, FullName "" and Company "X" give caption
        /// "X" and an empty description.
        /// </summary>
        public override string Caption
        {
            get
            {
                if (string.IsNullOrEmpty(Object.FullName))
                     return Object.Company;
                        
                return Object.FullName;
            }
        }

        public override string Description
        {
            get
            {
                if (string.IsNullOrEmpty(Object.FullName))
                    return string.Empty;

                return Object.Company;
            }
        }
        
        /// <summary>
        /// The list's own selection and forward navigation are off; selection is held in
        /// IsSelected.
        /// </summary>
        public override bool Selectable => false;

        public override bool NavigatesForward => false; 

        public string ContactId => Object.Id;

        public bool IsSelected
        {
            get => _isSelected;
            // Fires IsSelectedChanged on every assignment, even an unchanged value. The
            // constructor's assignment fires it before anyone can subscribe.
            set
            {
                _isSelected = value;
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged("IsSelected");
            }
        }


    }
}
