/*
 * Holds package storage and source locations, and the constructor fills in defaults for a local
 * folder and a source address.
 */
namespace Ghost.Model.Common.Package;

public class PackageConfigurationModel
{
    public string FilePath { get; set; }
    public string OfficialUrl { get; set; }
    public string LocalUrl { get; set; }

    public PackageConfigurationModel()
    {
        FilePath = "c:\\ghostpackages";
        OfficialUrl = "https://www.google.com";
        // LocalUrl starts equal to OfficialUrl, so both hold the same address until one of them is
        // changed.
        LocalUrl = OfficialUrl;
    }
}
