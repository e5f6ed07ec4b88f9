/*
 * Exposes one string constant, BUILD_TIMESTAMP, for code that reports the build.
 */
namespace BuildInfos
{
    public class BuildInfo
    {
        public const string BUILD_TIMESTAMP = "__BUILD_TIMESTAMP__";
    }
}
