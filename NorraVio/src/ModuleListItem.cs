/*
 * Pairs a ModuleID with a description string, which is null by default.
 */
namespace NorraVio
{
    internal struct ModuleListItem
    {
        public ModuleID m_moduleID;

        public string m_desctiption;
    }
 }
