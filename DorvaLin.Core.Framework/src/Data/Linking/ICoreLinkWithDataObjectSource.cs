/*
 * Internal link type that also exposes the data object it targets.
 */
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
   internal interface ICoreLinkWithDataObjectSource : ICoreLink, IEquatable<ICoreLink>
   {
      IDataObject TargetDataObject { get; }
   }
}
