/*
 * Lists all access rights sorted by PermissionRight in descending order, and filters them by the
 * permission names in the session settings.
 */
using System.Collections.Generic;
using System.Linq;

using DorvaLin.Core.Base.Session;

namespace DorvaLin.Core.DSL.ViewModel.Data.Permissions
{
    using System;

    public class AccessRightRepository : IAccessRightRepository
    {
        private readonly ISession _session;

        protected virtual Type TargetType => typeof(AccessRight);

        /// <summary>
        /// The order comes from the PermissionRight values, not from the order in the constructor,
        /// and is worked out again on each enumeration.
        /// </summary>
        public IEnumerable<AccessRight> PermissionRights => _all.OrderByDescending(a => a.PermissionRight);

        public IEnumerable<AccessRight> EnabledPermissionRights => PermissionRights.Where(IsEnabled);

		private readonly List<AccessRight> _all = new List<AccessRight>();

        public AccessRightRepository(ISession session)
        {
            _session = session;

			_all.Add(AccessRight.FullAccess);
			_all.Add(AccessRight.Delete);
			_all.Add(AccessRight.Edit);
			_all.Add(AccessRight.Move);
			_all.Add(AccessRight.Duplicate);
			_all.Add(AccessRight.Read);
        }

        public bool IsEnabled(AccessRight accessRight)
        {
            // Matches on ServerName and reads the settings on each call, so later settings changes
            // are seen.
            return _session.Settings.General.AvailablePermissions.Contains(accessRight.ServerName);
        }
    }
}
