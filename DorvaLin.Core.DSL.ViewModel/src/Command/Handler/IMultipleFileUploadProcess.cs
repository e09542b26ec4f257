/*
 * Declares a step that saves several picked files as documents, delegating each single file to a
 * function supplied by the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    public interface IMultipleFileUploadProcess
    {
        /// <summary>
        /// The per-file function gets the form, the parameters, the picker result and a
        /// CancellationTokenSource, and returns the created data object.
        /// </summary>
        Task SaveMultipleDocument(IFormViewModel sourceForm,
                                  CommandParameters parameters,
                                  FilePickerResult filePickerResult,
                                  Func<IFormViewModel, CommandParameters, FilePickerResult, CancellationTokenSource, Task<ICoreDataObject>> initializeAndUploadSingleFileFunction);
    }
}
