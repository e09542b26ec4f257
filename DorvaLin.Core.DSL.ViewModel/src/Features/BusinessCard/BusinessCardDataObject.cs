/*
 * Mutable holder for a profile image file, a business card image file and an initially empty map
 * of untyped values keyed by FieldName.
 */
using System.Collections.Generic;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard
{
    public class BusinessCardDataObject
    {
        public ICrossPlatformFile ProfileImageFile { get; set; }
        public ICrossPlatformFile BusinessCardImageFile { get; set; }
        public Dictionary<FieldName, object> Fields { get; set; } = new Dictionary<FieldName, object>();
    }
}
