/*
 * Parses the raw content of a Gbt file, given as a string, into a GbtFileContent.
 */
namespace LorleRix.DomainEntity.EntityParser
{
    using LorleRix.DomainEntity.Gbt;

    public interface IGbtFileParser
    {
        GbtFileContent Parse(string rawGbtFileContent);
    }
}
