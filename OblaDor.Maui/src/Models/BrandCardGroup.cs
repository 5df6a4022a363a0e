/*
 * Groups brand cards under a shared first character of the brand name, alongside an index.
 */
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Models;

public class BrandCardGroup : BaseGroupedList<BrandCard>
{
    public int Index { get; set; }
    public char? FirstCharacterOfBrandName { get; set; }

    public BrandCardGroup(int index, char? firstCharacterOfBrandName)
    {
        Index = index;
        FirstCharacterOfBrandName = firstCharacterOfBrandName;
    }

    public override int GetGroupHashCode()
    {
        // A null character hashes to 0, and Index plays no part in the hash.
        return FirstCharacterOfBrandName?.GetHashCode() ?? 0;
    }
}
