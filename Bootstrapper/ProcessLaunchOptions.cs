/*
 * This is a flags enum with distinct bits, so Hidden and Wait combine, for example into 3.
 */
using System;

namespace Bootstrapper
{
    [Flags]
    enum ProcessLaunchOptions
    {
        None = 0,
        Hidden = 1,
        Wait = 2
    }
}
