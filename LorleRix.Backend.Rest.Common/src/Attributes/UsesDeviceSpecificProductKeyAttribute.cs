/*
 * Another empty marker attribute, declaring no members and no usage restrictions.
 */
using System;

namespace LorleRix.Backend.Rest.Common.Attributes
{
    public class UsesDeviceSpecificProductKeyAttribute : Attribute
    {
    }
}
