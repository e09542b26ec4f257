/*
 * Wraps a LinkedDataObject together with a second IDataObject held as its filter object; both
 * values are fixed at construction.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common
{
  public class LinkedFilterDataObject
  {
    public LinkedDataObject LinkedDataObject { get; }
    public IDataObject FilterDataObject { get; }

    public LinkedFilterDataObject(LinkedDataObject linkedDataObject, IDataObject filterDataObject)
    {
      LinkedDataObject = linkedDataObject;
      FilterDataObject = filterDataObject;
    }
  }
}
