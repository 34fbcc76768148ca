/*
 * Defines three build tiers and fixes the running build at Beta.
 */
namespace LiveUpdateSpecils
{
    public enum VersionType
    {
        Normal = 0,
        Beta = 1,
        Pro = 2,
    }

    public static class AppEnvironment
    {
        public static readonly VersionType VersionType = VersionType.Beta;
    }
}
