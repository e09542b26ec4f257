using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    /// <summary>
    /// The parameters of a link search form: the record a link is made from, the object type
    /// searched for, the link definition, and whether new records may be created from the form.
    /// </summary>
    public class LinkSearchFormParameters : IFormParameter
    {
        public ICoreDataObject SourceCoreDataObject { get; set; }

        public ObjectType TargetObjectType { get; set; }

        public ICoreLinkDefinition LinkDefinition { get; set; }

        public bool AllowCreate { get; set; }
    }
}
