/*
 * A plain list of file info entries with no added behaviour.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity
{
    public class DataObjectFileInfoList : List<DataObjectFileInfo>
    {
        public DataObjectFileInfoList()
        {
        }
    }
}
