/*
 * Turns field values into display strings, either from a core field or from a raw value plus its
 * field definition. The data object argument defaults to null.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Common.Text;

namespace DorvaLin.Core.Framework.WebApp.Data {
    internal interface IWebAppFieldValueFormatter {

        string Format(ICoreField coreField, ICoreDataObject coreDataObject = null);


        string Format(object value, IFieldDefinition fieldDefinition, ICoreDataObject coreDataObject = null);
    }
}
