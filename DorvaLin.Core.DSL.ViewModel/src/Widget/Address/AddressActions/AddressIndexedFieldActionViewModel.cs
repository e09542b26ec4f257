/*
 * Base for actions driven by a numbered family of fields on the address object, named prefix
 * followed by index. The constructor collects whichever of those fields the type definition
 * contains. Visibility is true when any of them holds a non-empty string, and subclasses supply
 * Enabled and the command item for a single field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
    public abstract partial class AddressIndexedFieldActionViewModel : AddressActionViewModel
    {
        private readonly IWindowManager _windowManager;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly int _maxFieldIndex;

        /// <summary>
        /// Holds the fields in index order; the list is fixed at construction, and only field
        /// values are read afterwards.
        /// </summary>
        internal readonly IList<ICoreField> Fields;

        /// <summary>
        /// The non-short-circuit OR reads every field's value. With no matching fields the result
        /// is false.
        /// </summary>
        public override bool Visibility => Fields.Aggregate(false, (visibility, coreField) => visibility | FieldHasValue(coreField));

        /// <summary>
        /// A new SimpleCommand is created on every read of this property.
        /// </summary>
        public override ICommand ExecuteCommand => new SimpleCommand(Execute);

        protected abstract bool Enabled { get; }

        protected AddressIndexedFieldActionViewModel(IWindowManager windowManager, IPopupViewModelFactory popupViewModelFactory, ICoreDataObject coreDataObject, FieldName fieldNamePrefix, int maxFieldIndex = 10)
        {
            _windowManager = windowManager;
            _popupViewModelFactory = popupViewModelFactory;
            _maxFieldIndex = maxFieldIndex;
            Fields = ReadFields(coreDataObject, fieldNamePrefix).ToList();
        }

        private IEnumerable<ICoreField> ReadFields(ICoreDataObject coreDataObject, FieldName fieldNamePrefix)
        {
            var typeDefinition = coreDataObject.ObjectTypeDefinition;
            // The upper bound is inclusive. With the default 10, indices 0 through 10 are probed,
            // 11 names in all, and missing indices are skipped.
            for (int i = 0; i <= _maxFieldIndex; i++)
            {
                string fieldNameString = $"{fieldNamePrefix}{i}";
                if (typeDefinition.Fields.ContainsKey(fieldNameString))
                {
                    yield return coreDataObject[fieldNameString];
                }
            }
        }

        protected abstract ICommandItem CreateActionCommandItem(ICoreField field);

        private bool FieldHasValue(ICoreField field)
        {
            return !string.IsNullOrEmpty(field.GetValue<string>());
        }

        public override void OnShownAgain()
        {
            // Raises the change notification so the parent's listener re-evaluates the widget with
            // the current field values.
            OnPropertyChanged(nameof(Visibility));
        }
    }
}
