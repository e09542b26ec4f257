/*
 * Computes the virtual FULLTITLE field of an ADDRESS record. A company record gets an empty
 * string. Any other record gets the address term and the title joined by one space, and whichever
 * part is empty is left out. Unlike the caption and description handlers, it declares its inputs
 * through Dependencies built with DependentDataReferences.WithFields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AddressFullTitleFieldHandler : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName
        {
            get { return "ADDRESS"; }
        }

        public override FieldName FieldName
        {
            get { return "FULLTITLE"; }
        }

        public override DependentDataReferences Dependencies
        {
            get { return DependentDataReferences.WithFields(new FieldName[] { "ISCOMPANY", "ADDRESSTERM", "TITLE" }); }
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            if (dependentFields.GetValue<bool>("ISCOMPANY"))
            {
                // An empty string rather than null, so a company's full title is always a non-null
                // value.
                return String.Empty;
            }

            string addressTerm = dependentFields.GetValue<string>("ADDRESSTERM");
            string title = dependentFields.GetValue<string>("TITLE");

            var stringBuilder = new StringBuilder();
            if (!String.IsNullOrEmpty(addressTerm))
            {
                stringBuilder.Append(addressTerm);
                // The space is added only after a non-empty term; when the title is empty, the
                // Trim below removes it, so "Mr" with no title gives "Mr", and "Mr" with "Dr."
                // gives "Mr Dr.".
                stringBuilder.Append(" ");
            }

            if (!String.IsNullOrEmpty(title))
            {
                stringBuilder.Append(title);
            }

            // Trim also strips any spaces that were stored inside the term or the title
            // themselves.
            return stringBuilder.ToString().Trim();
        }
    }
}
