/// <summary>
/// Holds build version constants. FullVersionStr joins them as "n1.1.0r1", and
/// OrdinalCompareBundleVersion compares character codes, so "1.1.0" against "1.2.0" gives a
/// negative result.
/// </summary>
public class VersionClass
{
    public const string DEVICE_TYPE = "n";
    public const string BUNDLE_VERSION = "1.1.0";
    public const int REVISION = 1;

    public static string FullVersionStr
    {
        get
        {
            return DEVICE_TYPE + BUNDLE_VERSION + "r" + REVISION;
        }
    }

    public static int OrdinalCompareBundleVersion(string inOtherBundleVersion)
    {
        return string.CompareOrdinal(BUNDLE_VERSION, inOtherBundleVersion);
    }
}
