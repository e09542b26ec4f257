/*
 * The values are powers of two, so sales types combine; for example, Rebate | AddressPrice is 9.
 */
using System;

namespace DorvaLin.Core.Storage.OpenSync.Database.Model
{
    [Flags]
    public enum OpenSyncSalesType
    {
        Rebate = 1,
        Price = 2,
        AddressRebate = 4,
        AddressPrice = 8
    }
}
