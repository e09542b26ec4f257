/*
 * Answers the writable query for expense data objects by their expense type, reading each special
 * type's availability from the injected feature set. Nothing is cached, so each query reflects the
 * current type and feature state.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    using DorvaLin.Core.Base.Feature;
    using DorvaLin.Core.DSL.ViewModel.Data.Util;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Listener;

    using LorleRix.DomainEntity;
    using LorleRix.Backend.Server;

    /// <summary>
    /// Without EditingOnly, so this also applies outside editing.
    /// </summary>
    [CoreDataObjectListener(objectTypeName: "ITDSPESEN")]
    public class ExpensesWritableListener : CoreDataObjectListenerBase
    {
        /// <summary>
        /// Each feature's IsAvailable is read on every query, so a feature switched on or off takes
        /// effect at the next query.
        /// </summary>
        private readonly IFeatureSet _featureSet;

        public ExpensesWritableListener(IFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        /// <summary>
        /// Receipts are always writable; the special types need their feature, and any other type
        /// is read-only.
        /// </summary>
        public override bool OnWritableQueried(ICoreDataObject coreDataObject)
        {
            // The type is read afresh from the data object each time, so changing an expense's
            // type can change whether it is writable.
            switch (coreDataObject.GetExpensesTypeFromCoreDataObject())
            {
                case ExpensesType.LumpSum:
                    return _featureSet.ExpensesSpecialTypesLumpSum.IsAvailable;

                case ExpensesType.PerDiem:
                    return _featureSet.ExpensesSpecialTypesPerDiem.IsAvailable;

                case ExpensesType.Travel:
                    return _featureSet.ExpensesSpecialTypesTravel.IsAvailable;

                case ExpensesType.Receipt:
                    return true;
            }
            return false;
        }
    }
}
