/*
 * Follow-up appointment initializer that takes its system-field list from the APPOINTMENT object
 * type definition instead of a fixed list. All other behavior is inherited from
 * FollowUpAppointmentObjectInitializer.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
    public class TortaVelFollowUpAppointmentObjectInitializer : FollowUpAppointmentObjectInitializer
    {
        protected override IList<FieldName> SystemFields
        {
            get
            {
                // Rebuilt from the repository on every read: the keys of all APPOINTMENT fields
                // whose SystemField is true, returned as a new list.
                return ObjectTypeDefinitionRepository.ResolveByObjectTypeName("APPOINTMENT").Fields.Where(field => field.Value.SystemField == true).Select(field => field.Key).ToList();
            }
        }

        public TortaVelFollowUpAppointmentObjectInitializer(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IDateTimeInfoProvider dateTimeInfoProvider) : base(objectTypeDefinitionRepository, dateTimeInfoProvider)
        {
        }
    }
}
