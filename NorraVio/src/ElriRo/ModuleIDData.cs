/*
 * Persists a module ID as six 32-bit fields and converts it to and from the API ModuleID object.
 * ModuleIDSaxHelper fills the fields from a file's tags, GetModuleID narrows them for the runtime
 * object, and GetDataToSign signs the packed form of that narrowed ID.
 */
using System;
using System.IO;
using ZenlaVan;

namespace NorraVio.ElriRo
{
    //- Container for ModuleID object - see API library.
    //- ModuleID is 32-bit number (ushort is used as data type, but 
    //-  it has data type uint in the real life)
    internal class ModuleIDData : ISaxReference
    {
        public uint Module { get; set; }
        public uint Type { get; set; }
        public uint Version { get; set; }
        public uint Platform { get; set; }
        public uint Major { get; set; }
        public uint Minor { get; set; }

        public ModuleIDData()
        {
            Module = 0;
            Type = 0;
            Version = 0;
            Platform = 0;
            Major = 0;
            Minor = 0;
        }

        // copy ModuleID to saved fields
        public void SetModuleID(ModuleID i_module_id)
        {
            Module = i_module_id.Module;
            Type = i_module_id.Type;
            Version = i_module_id.Version;
            Platform = i_module_id.Platform;
            Major = i_module_id.Major;
            Minor = i_module_id.Minor;
        }

        // copy saved fields to ModuleID object
        public void GetModuleID(ModuleID o_module_id)
        {
            // Each cast keeps only the low 16 bits, e.g. Module = 65537 becomes 1, so values read
            // from a file above 65535 change on conversion.
            o_module_id.Module = (ushort)Module;
            o_module_id.Type = (ushort)Type;
            o_module_id.Version = (ushort)Version;
            o_module_id.Platform = (ushort)Platform;
            o_module_id.Major = (ushort)Major;
            o_module_id.Minor = (ushort)Minor;
        }

        public void GetDataToSign(System.IO.BinaryWriter o_writer)
        {
            // The signature covers the value ToUInt32 packs from the narrowed ModuleID, so it
            // reflects exactly what GetModuleID hands out rather than the raw stored fields.
            ModuleID id = new ModuleID();
            GetModuleID(id);
            o_writer.Write(id.ToUInt32());
        }
    }

    /// <summary>
    /// Pushed by HandleLicModuleDataTag when a ModuleID element starts, so the following child tags
    /// land in the owning LicModuleData's ModuleIDData.
    /// </summary>
    internal class ModuleIDSaxHelper: MSaxPersistHelper<ModuleIDData>
    {
        public ModuleIDSaxHelper(ModuleIDData i_data): base(i_data)
        {
        }

        public override bool HandleTag(String i_tag, MSaxReader i_reader)
        {
            // Names match case-sensitively; a repeated tag overwrites the earlier value, a missing
            // tag leaves its field at zero, and unknown tags return false for the reader to pass
            // on.
            uint data = 0;
            if (i_tag == "Module")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Module = data;
                return true;
            }
            else if (i_tag == "Type")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Type = data;
                return true;
            }
            else if (i_tag == "Version")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Version = data;
                return true;
            }
            else if (i_tag == "Platform")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Platform = data;
                return true;
            }
            else if (i_tag == "Major")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Major = data;
                return true;
            }
            else if (i_tag == "Minor")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Minor = data;
                return true;
            }
            return false;
        }
    }
}
