/*
 * Event arguments that pass a modal form's result to handlers.
 */
using System;

namespace DorvaLin.Core.Framework.Form {
    public class ModalFormEventArgs : EventArgs {
        public ModalFormResult ModalFormResult { get; }

        public ModalFormEventArgs(ModalFormResult modalFormResult) {
            ModalFormResult = modalFormResult;
        }
    }
}
