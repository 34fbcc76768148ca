namespace LiveUpdate
{
    public static class UpdateUtils
    {
        /// <summary>
        /// The panels of the update window. The first step is not the zero value, so that setting
        /// it on a new window hides the other panels.
        /// </summary>
        public enum UpdateStep
        {
            usCheckUpdate = 1,
            usWhatsNew,
            usInformation
        }

        public static string GetFileSizeStr(long bytes)
        {
            return PrjUtil.GetFileSizeStr((ulong)bytes);
        }
    }
}
