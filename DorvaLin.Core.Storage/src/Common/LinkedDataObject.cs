/*
 * Pairs a LinkResultObject with its IDataObject; both are set once and are read-only.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common
{
  public class LinkedDataObject
  {
    public LinkResultObject LinkResult { get; }
    public IDataObject DataObject { get; }

    public LinkedDataObject(LinkResultObject linkResult, IDataObject dataObject)
    {
      LinkResult = linkResult;
      DataObject = dataObject;
    }
  }
}
