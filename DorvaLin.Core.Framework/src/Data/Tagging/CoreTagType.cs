/*
 * The three kinds of tag: User, ThirdParty and Aia.
 */
using DorvaLin.Core.Base.Resource.Icons;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Framework.Data.Tagging
{
    public enum CoreTagType
    {
        User,
        ThirdParty,
        Aia
    }
}
