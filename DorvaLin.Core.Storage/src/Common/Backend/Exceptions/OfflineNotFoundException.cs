/*
 * NotFoundException subtype that adds nothing beyond a parameterless constructor.
 */
using LorleRix.Backend.Exceptions;

namespace DorvaLin.Core.Storage.Common.Backend.Exceptions
{
    public class OfflineNotFoundException : NotFoundException
    {
        public OfflineNotFoundException()
        {
        }
    }
}
