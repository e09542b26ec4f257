/*
 * How per diem amounts are computed: always by hand, decided per data set, or always
 * automatically.
 */
namespace LorleRix.DomainEntity
{
    public enum PerDiemComputationType
    {
        AlwaysComputedManually,
        DecidePerDataSet,
        AlwaysComputedAutomatically
    }
}
