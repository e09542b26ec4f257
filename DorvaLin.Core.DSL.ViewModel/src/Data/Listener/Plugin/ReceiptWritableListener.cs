/*
 * Decides whether a receipt may be edited. Easy-invoice receipts never are, and when the session's
 * EasyInvoiceActivated setting is nonzero, receipts that already count as billed are not editable
 * either.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("BSVOUCHER", Backend = (LorleRix.Backend.Server.XrmBackend)0)]
    public class ReceiptWritableListener : CoreDataObjectListenerBase
    {
        private readonly ISession _session;

        public ReceiptWritableListener(ISession session)
        {
            _session = session;
        }

        public override bool OnWritableQueried(ICoreDataObject coreDataObject)
        {
            if (IsEasyInvoiceReceipt(coreDataObject))
            {
                return false;
            }
            // Billed means a non-empty number and a nonzero statistic factor. For example, number
            // "R-17" with factor 0 stays writable, as does any receipt while the setting is zero.
            if (_session.Settings.Receipt.EasyInvoiceActivated != 0 && IsAlreadyBilledReceipt(coreDataObject))
            {
                return false;
            }
            return true;
        }

        private static bool IsEasyInvoiceReceipt(ICoreDataObject coreDataObject)
        {
            // A null flag counts as false, so such receipts go on to the billed check.
            return coreDataObject[FieldNames.Receipt.IsEasyInvoiceVoucher].GetValue<bool?>().GetValueOrDefault();
        }

        private static bool IsAlreadyBilledReceipt(ICoreDataObject coreDataObject)
        {
            string receiptNumber = coreDataObject[FieldNames.Receipt.Number].GetValue<string>();
            int factor = coreDataObject[FieldNames.Receipt.StatisticFactor].GetValue<int>();
            return !string.IsNullOrEmpty(receiptNumber) && factor != 0;
        }
    }
}
