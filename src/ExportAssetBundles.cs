/// <summary>
/// The editor namespace that builds the themes' asset bundles; the game's scripts only name it in using lines.
/// </summary>
namespace ExportAssetBundles
{
    internal static class BundleBuildNamespace
    {
    }
}
