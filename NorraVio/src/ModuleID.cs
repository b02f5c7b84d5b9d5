using System;

namespace NorraVio
{
    /// <summary>
    /// Identifies a licensed module at a version, packed into 32 bits in this library's own layout
    /// (the licence server stand-in reads none), from the lowest bit up: module number (12 bits),
    /// major version (6), minor version (4), platform (3), license type (3) and licensing version (4).
    /// </summary>
    public class ModuleID
    {
        public ModuleID()
        {
        }

        public ModuleID(uint i_packed)
        {
            Module = (ushort)(i_packed & 0xFFF);
            Major = (ushort)((i_packed >> 12) & 0x3F);
            Minor = (ushort)((i_packed >> 18) & 0xF);
            Platform = (ushort)((i_packed >> 22) & 0x7);
            Type = (ushort)((i_packed >> 25) & 0x7);
            Version = (ushort)((i_packed >> 28) & 0xF);
        }

        public ModuleID(ushort i_module, byte i_platform, byte i_major, byte i_minor, byte i_version, byte i_type)
        {
            Module = i_module;
            Platform = i_platform;
            Major = i_major;
            Minor = i_minor;
            Version = i_version;
            Type = i_type;
        }

        public ushort Module { get; set; }
        public ushort Major { get; set; }
        public ushort Minor { get; set; }
        public ushort Platform { get; set; }
        public ushort Type { get; set; }
        public ushort Version { get; set; }

        public uint ToUInt32()
        {
            return (uint)((Module & 0xFFF) | (Major & 0x3F) << 12 | (Minor & 0xF) << 18 | (Platform & 0x7) << 22 | (Type & 0x7) << 25 | (Version & 0xF) << 28);
        }
    }
}
