/*
 * Stand-in for the outside locale wrapper RemLocaleWrapper, which can't be had: the one member
 * Utils.TwoLetterCountryCode calls, answering with the machine's current region at each call.
 */
using System.Globalization;

namespace RemLocaleWrapper
{
    public class ManagedLocale
    {
        public string GetTwoLetterCountryCode()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            RegionInfo region = culture.IsNeutralCulture || culture.Name.Length == 0
                ? RegionInfo.CurrentRegion : new RegionInfo(culture.Name);
            return region.TwoLetterISORegionName;
        }
    }
}
