/*
 * Drives the "more rights" expander for internal permission edit sections. It tracks the sections
 * added to it and listens for their visibility changes, and it shows itself only while some
 * section is hidden and it is not read-only. Running Command marks it expanded and pushes
 * visibility, read-only and disabled state to every section, and setting Readonly pushes that
 * state again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Lists;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class MoreRightsViewModel : WidgetViewModel
    {
        private readonly List<IInternalPermissionEditSectionViewModel> _sectionViewModels = new List<IInternalPermissionEditSectionViewModel>();

        /// <summary>
        /// Set by ExpandAll and never cleared in this class, so once expanded, sections become
        /// visible again whenever Readonly turns false.
        /// </summary>
        private bool _expanded;

        public TranslationProperty Caption => Strings.DisplayMoreRights;

        /// <summary>
        /// Both accessors apply the conditions: the setter stores false in the base when no section
        /// is hidden or the widget is read-only, and the getter rechecks them so later section
        /// changes are reflected.
        /// </summary>
        public override bool Visibility
        {
            get { return base.Visibility && HasNonVisibleSections && !Readonly; }
            set { base.Visibility = value && HasNonVisibleSections && !Readonly; }
        }

        public bool HasSections
        {
            get { return _sectionViewModels.Any(); }
        }

        private bool HasNonVisibleSections
        {
            get { return _sectionViewModels.Any(x => !x.Visibility); }
        }

        public ICommand Command
        {
            // A new command is created on every read; executing it calls ExpandAll.
            get { return new SimpleCommand(ExpandAll); }
        }

        private void ExpandAll()
        {
            _expanded = true;
            UpdateLists();
        }

        public void Add(IInternalPermissionEditSectionViewModel sectionViewModel)
        {
            _sectionViewModels.Add(sectionViewModel);

            // Section visibility decides HasNonVisibleSections, so each change must raise this
            // widget's own Visibility notification.
            sectionViewModel.VisibilityChanged += OnVisibilityChanged;
        }

        private void OnVisibilityChanged(object sender, VisibilityChangedArgs args)
        {
            OnPropertyChanged(nameof(Visibility));
        }

        public override bool Readonly
        {
            get { return base.Readonly; }
            set
            {
                base.Readonly = value;
                UpdateLists();
            }
        }

        /// <summary>
        /// Sections are shown only after expansion and only while editable; for example, expanded
        /// with Readonly true passes false and hides them again.
        /// </summary>
        private void UpdateLists()
        {
            var visibility = _expanded && !Readonly;

            foreach (var sectionViewModel in _sectionViewModels)
            {
                sectionViewModel.SetState(visibility, Readonly, Disabled);
            }
        }

        public override void OnUnload()
        {
            base.OnUnload();

            // Detaches the handlers added in Add so the sections stop calling back into this
            // widget; the section list itself is kept.
            foreach (var sectionViewModel in _sectionViewModels)
            {
                sectionViewModel.VisibilityChanged -= OnVisibilityChanged;
            }
        }
    }
}
