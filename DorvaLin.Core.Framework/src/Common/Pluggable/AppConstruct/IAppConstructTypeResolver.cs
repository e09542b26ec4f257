/*
 * Finds app construct types by attribute type, either all of them or the one type or attribute
 * instance matching a string id. The id lookups follow the Try pattern. TAttributeType must derive
 * from AppConstructAttribute.
 */
using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Pluggable.AppConstruct
{
    public interface IAppConstructTypeResolver
    {
        IEnumerable<Type> GetAppConstructTypes<TAttributeType>() where TAttributeType : AppConstructAttribute;

        bool TryGetAppConstructTypeWithId<TAttributeType>(string id, out Type appConstructType) where TAttributeType: AppConstructAttribute;

        bool TryGetAppConstructAttributeWithId<TAttributeType>(string id, out TAttributeType attribute)
            where TAttributeType : AppConstructAttribute;
    }
}
