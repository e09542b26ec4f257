/*
 * The shared base for parent rows. It holds the remove command that RemoveTargetCommand runs with
 * the row's parent, an IsEnabled flag that also decides whether the row navigates, and an indent
 * level that is turned into a capped pixel width.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data.Handler.PrimaryLink;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
    public abstract class ParentsListItemViewModelBase : ListItemViewModel<ICorePrimaryLinkParent>
    {
        private readonly SimpleCommand<ICorePrimaryLinkParent> _removeLinkItemCommand;
        private int _indentLevel;

        protected ParentsListItemViewModelBase(ICorePrimaryLinkParent listItemObject, SimpleCommand<ICorePrimaryLinkParent> removeLinkItemCommand)
        : base(listItemObject)
        {
            _removeLinkItemCommand = removeLinkItemCommand;
        }

        public override string Description => string.Empty;

        public abstract ObjectTypeName ObjectTypeName { get; }
        /// <summary>
        /// Disabled rows do not navigate, and the selection handlers also check this before they
        /// act.
        /// </summary>
        public override bool IsNavigatable => this.IsEnabled;

        public abstract bool IsMandatory { get; }
        public abstract bool IsDeletable { get; }
        public bool IsEnabled { get; set; }

        /// <summary>
        /// A new command is created on each read; when run, it passes this row's parent object to
        /// the remove command.
        /// </summary>
        public ICommand RemoveTargetCommand => new SimpleCommand(() =>
        {
            _removeLinkItemCommand.Execute(Object);
        });

	    public int IndentLevel {
	        get { return _indentLevel; }
	        set {
                _indentLevel = value;
	            // IndentWidth is derived from IndentLevel, so its change is raised here.
	            OnPropertyChanged(nameof(IndentWidth));
	        }
	    }

	    public int IndentWidth
	    {
	        // The level is capped at 2: a level of 5 yields 2 × ParentsIndentWidth, and a level of
	        // 1 yields 1 × ParentsIndentWidth.
	        get { return (int) (Math.Min(2, IndentLevel) * Dimensions.ParentsIndentWidth); }
	    }
	}
}
