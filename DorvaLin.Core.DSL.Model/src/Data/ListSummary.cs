/*
 * Holds the caption, description and icon field names of a list summary, lists those that are set,
 * and merges a base summary with an override.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Data
{
    public class ListSummary
    {
        public FieldName Caption { get; set; }
       
        public FieldName Description { get; set; }
       
        /// <summary>
        /// Icon defaults to "ICON", so GetFields includes it unless it is set to null.
        /// </summary>
        public FieldName Icon { get; set; } = "ICON";

        public bool Strict { get; set; } = false;

        public IEnumerable<FieldName> GetFields()
        {
            // Null fields are dropped, so a new instance with only Caption set yields Caption and
            // Icon.
            return new FieldName[] { Caption, Description, Icon }.Where(field => field != null);
        }

        public ListSummary Merge(ListSummary listSummaryOverride)
        {
            if (listSummaryOverride == null)
            {
                return this;
            }

            // A strict override replaces the base entirely; otherwise a strict base ignores the
            // override.
            if (listSummaryOverride.Strict)
            {
                return listSummaryOverride;
            }

            if (this.Strict)
            {
                return this;
            }

            // The merge goes field by field, and a null or empty override value keeps the base
            // value. The result is never strict.
            return new ListSummary()
            {
                Caption = !string.IsNullOrEmpty(listSummaryOverride.Caption) ? listSummaryOverride.Caption : this.Caption,
                Description = !string.IsNullOrEmpty(listSummaryOverride.Description) ? listSummaryOverride.Description : this.Description,
                Icon = !string.IsNullOrEmpty(listSummaryOverride.Icon) ? listSummaryOverride.Icon : this.Icon,
            };
        }
    }
}
