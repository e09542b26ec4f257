/*
 * Marker attribute with no members; only its presence on a class carries meaning.
 */
using System;

namespace LorleRix.Backend.Rest.Attributes
{
    public class AttachesClientVersionToProductKeyAttribute : Attribute
    {
    }
}
