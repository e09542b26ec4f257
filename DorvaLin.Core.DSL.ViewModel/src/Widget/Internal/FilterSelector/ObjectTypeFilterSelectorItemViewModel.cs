/*
 * One selectable entry in an object-type filter list. It resolves a caption and an icon for its
 * object type once, at construction, and tracks whether it is selected. Selection changes and the
 * owner's callback both run through the main-thread dispatcher, so bound views are updated from
 * that thread. A tap passes this item to the command supplied by the owner, which decides what the
 * tap changes.
 */
using System.Windows.Input;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FilterSelector
{
    public class ObjectTypeFilterSelectorItemViewModel : WidgetViewModel
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ICommand _onFilterSelectedCommand;

        public ObjectType ObjectType { get; }
        public string Caption { get; }
        public string Icon { get; }

        /// <summary>
        /// Each read builds a new command that forwards this item to the owner's command on the
        /// main thread.
        /// </summary>
        public ICommand OnSelected => new SimpleCommand(OnSelectedCommand);

        private void OnSelectedCommand()
        {
            _mainThreadDispatcher.Invoke(() =>
            {
                _onFilterSelectedCommand.Execute(this);
            });
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _mainThreadDispatcher.Invoke(() =>
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                });
            }
        }

        public ObjectTypeFilterSelectorItemViewModel(
            ObjectType objectType,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IIconNameRepository iconNameRepository,
            IMainThreadDispatcher mainThreadDispatcher,
            ICommand onFilterSelectedCommand)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _mainThreadDispatcher = mainThreadDispatcher;
            _onFilterSelectedCommand = onFilterSelectedCommand;

            ObjectType = objectType;
            Caption = GetCaption();
            Icon = iconNameRepository.GetIconNameForObjectTypeName(ObjectType.Name);
        }

        /// <summary>
        /// Prefers the plural display name from the type definition. A missing definition or an
        /// empty name falls back to the raw object type name, so a type with no definition gets its
        /// name as the caption.
        /// </summary>
        private string GetCaption()
        {
            string caption = null;

            try
            {
                caption = _objectTypeDefinitionRepository.ResolveByObjectType(ObjectType).DisplayNamePlural;
            }
            catch (DefinitionNotFoundException) { }

            if (string.IsNullOrEmpty(caption))
                caption = (string)ObjectType.Name;

            return caption;
        }
    }
}
