/*
 * Describes one link to a target, identified by the target's object type and GUID and carrying its
 * definition; links can be compared for equality.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    public interface ICoreLink : IEquatable<ICoreLink>
    {
        ObjectType TargetObjectType { get; }
        GUID TargetGuid { get; }


        ICoreLinkDefinition Definition { get; }

        /// <summary>
        /// Resolves the target object asynchronously, while TargetEquals compares against an object
        /// already in hand.
        /// </summary>
        Task<ICoreDataObject> GetTargetCoreDataObjectAsync();

        bool TargetEquals(ICoreDataObject coreDataObject);
    }
}
