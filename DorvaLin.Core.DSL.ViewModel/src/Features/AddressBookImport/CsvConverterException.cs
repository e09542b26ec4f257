/*
 * Signals a CSV export failure and carries only a message.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public class CsvConverterException: Exception
    {
        public CsvConverterException(string message) :base(message)
        {
        }
    }
}
