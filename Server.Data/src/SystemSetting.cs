/*
 * Keys of system settings; two of them are marked Obsolete.
 */
namespace Server.Data
{
    using System;

    public enum SystemSetting
    {
        [Obsolete]
        OutputFolder,
        [Obsolete]
        LocationFolder,
        LastLocationAlertTime,
    }
}
