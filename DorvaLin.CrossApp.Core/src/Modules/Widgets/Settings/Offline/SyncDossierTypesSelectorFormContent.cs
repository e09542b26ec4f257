/*
 * Builds the body of a modal dialog where up to seven object types are chosen for dossier offline
 * sync. Configure declares a root widget whose nested layouter stacks a dismissable hint message
 * above an object-type selector list. The list holds the available types that the open sync
 * configuration supports and the repository can resolve. Types already in the stored setting start
 * selected, and selected items sort first, then by caption. OnFormCreated keeps the form so
 * ApplyAsync can dismiss it with the chosen type names, while CancelAsync dismisses it with a
 * negative result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Form.Custom;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.MultipleChoiceSelector;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ObjectTypeSelector;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;
using DorvaLin.Core.Storage.OpenSync;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline
{
  public class SyncDossierTypesSelectorFormContent : ICustomFormContent
  {
    private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
    private readonly IImageProviders _imageProviders;
    private readonly ISettings _settings;
    private readonly IEnumerable<LorleRix.DomainEntity.ObjectTypeName> _availableObjectTypes;
    private readonly IOpenSyncConfiguration _openSyncConfiguration;

    /// <summary>
    /// Assigned only when the list factory in Configure runs. GetSelectedObjectTypes tolerates it
    /// being null.
    /// </summary>
    private ObjectTypeSelectorViewModel _objectTypeSelector;
    /// <summary>
    /// Set in OnFormCreated. Until then ApplyAsync and CancelAsync return without dismissing
    /// anything.
    /// </summary>
    private ICustomForm _customForm;

    public SyncDossierTypesSelectorFormContent(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders, ISettings settings, IEnumerable<LorleRix.DomainEntity.ObjectTypeName> availableObjectTypes, IOpenSyncConfiguration openSyncConfiguration)
    {
      _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
      _imageProviders = imageProviders;
      _settings = settings;
      _availableObjectTypes = availableObjectTypes;
      _openSyncConfiguration = openSyncConfiguration;
    }

    public void Configure(ICustomFormConfigurator configurator)
    {
      // Children are added in a fixed order, the message container first and the list second.
      // DossierTypesDialogLayouter reads them by that position.
      configurator.WithRootWidget(() => configurator.AddLayoutableWidget(
        new LayouterFactory(() => new DossierTypesDialogLayouter()), //custom layouter
        () => configurator.AddControlContainerWidget(
          () => configurator.AddControl(CreateMessage)), //message control
        () => configurator.AddWidget(CreateList())));
    }

    private ICrossMessageControl CreateMessage(ICrossControlFactory crossControlFactory)
    {
      var message = crossControlFactory.CreateMessage();
      message.Title = Strings.DialogHintTitle;
      message.Message = Strings.SettingsDossierRecordTypesDialogMessage;
      message.MessageFontSize = CrossFontSize.Tiny;
      message.BackgroundColor = Colors.MessageBlockInfoBackgroundColor;
      message.Dismissable = true;
      return message;
    }

    private WidgetViewModel CreateList()
    {
      _objectTypeSelector = new ObjectTypeSelectorViewModel(_objectTypeDefinitionRepository, _imageProviders)
      {
        MaxSelectCount = 7
      };

      // A null setting means nothing is preselected. The set gives quick membership checks while
      // the list is filled.
      var selectedObjectTypes = new HashSet<LorleRix.DomainEntity.ObjectTypeName>(_settings.DossierOfflineSyncTypes.Value ?? Enumerable.Empty<LorleRix.DomainEntity.ObjectTypeName>());
      // Types the configuration rejects, or that the repository cannot resolve, are skipped
      // without error.
      foreach (var availableObjectType in _availableObjectTypes.Where(_openSyncConfiguration.IsSupportedObjectTypeNameForDataObjects))
      {
        if (_objectTypeDefinitionRepository.TryGetObjectType(availableObjectType, out var objectType))
        {
          _objectTypeSelector.AddObjectType(objectType, selectedObjectTypes.Contains(availableObjectType));
        }
      }

      _objectTypeSelector.Sort(Comparer<ObjectTypeSelectorItemViewModel>.Create(CompareSelectorItems));

      return _objectTypeSelector;
    }

    private int CompareSelectorItems(ObjectTypeSelectorItemViewModel item1, ObjectTypeSelectorItemViewModel item2)
    {
      // The operands are reversed so selected items come first. For selected item1 and unselected
      // item2, false.CompareTo(true) is -1, which puts item1 ahead.
      int selectedComp = item2.Selected.CompareTo(item1.Selected);
      return selectedComp != 0
        ? selectedComp
        : string.Compare(item1.Caption, item2.Caption, StringComparison.CurrentCultureIgnoreCase);
    }

    public void OnFormCreated(ICustomForm customForm)
    {
      _customForm = customForm;
    }

    public void OnFormUnloading()
    {
    }

    public async Task ApplyAsync()
    {
      // The selection is turned into an array before dismissal, so the result holds a fixed
      // snapshot.
      var objectTypes = GetSelectedObjectTypes().ToArray();

      if (_customForm != null)
      {
        await _customForm.DismissAsync(ModalFormResult.CreateWithResultObject(new ObjectTypeSelectionResult(objectTypes))).ConfigureAwait(true);
      }
    }

    public async Task CancelAsync()
    {
      if (_customForm != null)
      {
        await _customForm.DismissAsync(new ModalFormResult(ModalFormResultType.Negative))
          .ConfigureAwait(true);
      }
    }

    private IEnumerable<LorleRix.DomainEntity.ObjectTypeName> GetSelectedObjectTypes()
    {
      // Returns an empty sequence if the list was never built.
      return _objectTypeSelector?.Items?.Where(item => item.Selected).Select(item => item.ObjectType.Name) ?? Enumerable.Empty<LorleRix.DomainEntity.ObjectTypeName>();
    }

    private class DossierTypesDialogLayouter : LayouterBase
    {
      private const int MIN_WIDTH = 300;

      public DossierTypesDialogLayouter()
      {
        // Measure sizes the list from the visible height, so layout is flagged as depending on it.
        LayoutDependsOnVisibleSize = true;
        NeedsScroller = false;
      }

      public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
      {
        // Exactly two children, the message and then the list, are expected. Otherwise, or with no
        // visible height, an empty size is returned.
        if (Children.Length != 2 || visibleSize.Height == 0)
        {
          return CrossSize.Empty;
        }

        var messageView = Children[0];
        var viewModel = Children[1];

        // measure with the available height
        var viewModelSize = viewModel.Measure(new CrossSizeSpec(sizeSpec.WidthSpec, CrossDimensionSpec.CreateAtMost(visibleSize.Height)));

        // The width is never below 300, so a list that wants 250 gets 300.
        var desiredWidth = Math.Max(MIN_WIDTH, viewModelSize.Width);
        // With an unspecified width the desired width stands. Otherwise the spec minus a margin on
        // each side is the limit, e.g. a spec of 600 with a margin of 16 gives 568.
        var maxWidth = sizeSpec.WidthSpec.Unspecified ? desiredWidth : sizeSpec.WidthSpec.Dimension - 2 * Dimensions.FormMargin;
        // The width is clamped when the limit is smaller. For specs that are not at-most, the
        // limit is always used, even if it is wider than desired.
        if ((maxWidth < desiredWidth) || !sizeSpec.WidthSpec.IsAtMost)
        {
          desiredWidth = maxWidth;
        }

        // The message is measured at the final width with free height, so its wrapped height
        // decides what remains for the list.
        var messageSize = messageView.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(desiredWidth),
          CrossDimensionSpec.CreateUnspecified()));

        // The list is measured again, this time to exactly the height left under the message and
        // the gap.
        viewModel.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(desiredWidth),
          CrossDimensionSpec.CreateExact(visibleSize.Height - messageSize.Height - Dimensions.FormStandardInsideSpace)));

        // The content width plus both margins is returned, together with the full visible height.
        return new CrossSize(desiredWidth + 2 * Dimensions.FormMargin, visibleSize.Height);
      }

      public override void Layout(CrossRect rect)
      {
        if (Children.Length != 2)
        {
          return;
        }

        var contentWidth = rect.Width - 2 * Dimensions.FormMargin;

        var messageView = Children[0];
        var viewModel = Children[1];

        // Offsets are taken from the layouter's own origin rather than rect.X or rect.Y. The
        // message sits at the top, inset by the margin.
        messageView.Layout(new CrossRect(Dimensions.FormMargin, 0, contentWidth, messageView.Size.Height));

        // The list starts below the message and the standard gap, and fills the rest of the
        // height.
        var dossierListOffset = messageView.Size.Height + Dimensions.FormStandardInsideSpace;
        viewModel.Layout(new CrossRect(Dimensions.FormMargin, dossierListOffset, contentWidth, rect.Height - dossierListOffset));
      }
    }
  }
}
