using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    /// <summary>
    /// Converts a JSON response containing a list of suggested <see cref="DataObject"/> and their corresponding <see cref="SuggestedValues"/> to a <see cref="DataObjectList"/>.
    /// </summary>
    public class SuggestedDataObjectListConverter : XrmObjectListConverterBase<IDataObject, IDataObjectList>
    {
        /// <summary>
        /// Returns a new instance of the <see cref="DataObjectList"/> class.
        /// </summary>
        /// <returns>A new instance of the <see cref="DataObjectList"/> class.</returns>
        protected override IDataObjectList GetMassData()
        {
            // The list is created as SuggestedDataObjectList, so callers receive that concrete
            // type behind the interface.
            return new SuggestedDataObjectList();
        }

        /// <summary>
        /// Returns a new instance of the <see cref="SuggestedDataObjectConverter"/> class.
        /// </summary>
        /// <returns>A new instance of the <see cref="SuggestedDataObjectConverter"/> class.</returns>
        protected override XrmObjectConverterBase<IDataObject> GetConverter()
        {
            // Each element of the list is read by SuggestedDataObjectConverter.
            return new SuggestedDataObjectConverter();
        }
    }
}
