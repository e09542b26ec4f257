/*
 * Memberless marker attribute; only its presence on a class matters.
 */
using System;

namespace LorleRix.Backend.Rest.Attributes
{
    public class UsesClientSpecificProductKeyAttribute : Attribute
    {
    }
}
