/*
 * A string-keyed settings dictionary that always starts with the vendor under "adVendor".
 */
using System.Collections.Generic;

public class MoPubMediationSetting : Dictionary<string, object>
{
    public MoPubMediationSetting(string adVendor)
    {
        Add("adVendor", adVendor);
    }
}
