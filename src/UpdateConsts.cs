/*
 * Holds the INI file name and the section and key names that LiveUpdate uses to read and write its
 * settings, so both sides agree on the same strings.
 */
namespace LiveUpdate
{
    using System;

    public class UpdateConsts
    {
        public static readonly string SAppExeName = "AppExeName";
        public static readonly string SAutoInstall = "AutoInstall";
        public static readonly string SDownloadedUpdateSec = "DownloadedUpdate";
        public static readonly string SEmail = "Email";
        public static readonly string SHttpSec = "HTTP";
        public static readonly string SLastUpdateTime = "LastUpdateTime";
        public static readonly string SLiveUpdate = "LiveUpdate";
        public static readonly string SLiveUpdateConfigFile = "iMate.ini";
        public static readonly string SProductId = "ProductId";
        public static readonly string SRegConfirmUrl = "ConfirmUrl";
        public static readonly string SRegkeyCode = "RegkeyCode";
        /// <summary>
        /// These two are compile-time constants, copied into calling code, while the other members
        /// are read-only fields read at run time.
        /// </summary>
        public const string StrCodeKey2Ident = "CodeKey2";
        public const string StrSystemSec = "System";
        public static readonly string SSetupFile = "SetupFile";
        public static readonly string SSkipCheck = "SkipCheck";
        /// <summary>
        /// Same text as StrSystemSec; LiveUpdate reads and writes the System section through this
        /// field.
        /// </summary>
        public static readonly string SSystemSec = "System";
        public static readonly string SUpdatePeriod = "UpdatePeriod";
        public static readonly string SUpdateUrl = "UpdateUrl";
        public static readonly string SValue = "Value";
        public static readonly string SVersion = "Version";
    }
}
