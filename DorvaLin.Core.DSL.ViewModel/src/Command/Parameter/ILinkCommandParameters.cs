using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public interface ILinkCommandParameters
    {
        /// <summary>
        /// <para>
        /// Specifies the ObjectType that is meant to be searched and/or created in order to be linked into the formview's object (e.g. company)
        /// </para>
        /// <para>
        /// When alias search and creation is executed, it is sufficient to set this parameters exclusively
        /// </para>
        /// </summary>
        ObjectType TargetObjectType { get; set; }

        /// <summary>
        /// <para>
        /// The name of the linkattribute, meaning the name of the realtion (example: employer).
        /// </para>
        /// <para>It must only be used, if the master definition contains more than one relation referring the TargetObjectType</para>
        /// </summary>
        String LinkAttribute { get; set; }

        /// <summary>
        /// Depending on the value of SourceRole and TargetRole, determine the direction of the relation
        /// </summary>
        String SourceRole { get; set; }

        /// <summary>
        /// Depending on the value of SourceRole and TargetRole, determine the direction of the relation
        /// </summary>
        string TargetRole { get; set; }

        /// <summary>
        /// Use this if the target object is to be edited rather than created (not supported online)
        /// </summary>
        Func<ModalFormResult, Task> OnAfterEditFormClosed { get; set; }
    }
}
