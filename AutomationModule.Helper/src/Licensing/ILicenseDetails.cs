/*
 * License details: a 16-bit module number from 0 to 65535, plus major and minor versions from 0 to
 * 255 each.
 */
using System;

namespace AutomationModule.Helper.Licensing
{
    public interface ILicenseDetails
    {
        UInt16 Module { get; }
        byte MajorVersion { get; }
        byte MinorVersion { get; }
    }
}
