/*
 * Holds Active Directory options as settable properties so a configuration binder can fill them.
 */
namespace websockets
{
    public class ActiveDirectorySettings
    {            
        public string UserBaseDN { get; set; }
        public string GetSubstituteOuName { get; set; }
        public string RootGroup { get; set; }
        public bool UseLDAPS { get; set; }
        public string IgnoredDcPrefix { get; set; }
        public bool AlwaysRandomizePassword { get; set; }
    }
}
