/*
 * Holds the state shown by the summary renderer: the captured card images, whether scanning the
 * back side and archiving the photo are offered, and the archive choice itself. The checkbox
 * command toggles SaveImageAsArchiveDocument, whose setter is the only one here that raises a
 * change notification, so the renderer bound to it can follow each click.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Overview
{
    public class BusinessCardOverviewSummaryViewModel : BaseViewModel
    {
        public ICrossImage FrontImage { get; set; }
        public ICrossImage BackImage { get; set; }

        public bool ScanBackImageAvailable { get; set; }
        public bool ImageArchivingAvailable { get; set; }

        private bool _saveImageAsArchiveDocument;

        public bool SaveImageAsArchiveDocument
        {
            get { return _saveImageAsArchiveDocument; }
            set
            {
                _saveImageAsArchiveDocument = value;
                OnPropertyChanged("SaveImageAsArchiveDocument");
            }
        }

        public ICommand ScanBackSideCommand { get; set; }
        public ICommand SaveAsArchiveDocumentCheckboxClickedCommand { get; }

        public BusinessCardOverviewSummaryViewModel()
        {
            // The get-only property is assigned once here, so the renderer always binds the same
            // command instance.
            SaveAsArchiveDocumentCheckboxClickedCommand = new SimpleCommand(OnSaveAsArchiveDocumentClicked);
        }

        private void OnSaveAsArchiveDocumentClicked()
        {
            SaveImageAsArchiveDocument = !SaveImageAsArchiveDocument;
        }
    }
}
