using System;
using System.Configuration;

namespace DxPlay
{
    /// <summary>
    /// Finds the class registered for a COM CLSID on this machine. A class registered in the host's
    /// configuration (appSettings: key = CLSID in braces, value = assembly-qualified type name) comes
    /// first; otherwise the COM registration is asked, as before.
    /// </summary>
    public static class ComClassRegistry
    {
        public static Type GetTypeFromCLSID(Guid clsid)
        {
            string typeName = ConfigurationManager.AppSettings[clsid.ToString("B")];
            if (!String.IsNullOrEmpty(typeName))
            {
                Type type = Type.GetType(typeName, false);
                if (type != null)
                {
                    return type;
                }
                DebugLog.generateLog("ComClassRegistry::GetTypeFromCLSID()", "Class not found: " + typeName);
            }
            return Type.GetTypeFromCLSID(clsid);
        }
    }
}
