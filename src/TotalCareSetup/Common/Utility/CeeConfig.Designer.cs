namespace TotalCareSetup.Common.Utility
{
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class CeeConfig : global::System.Configuration.ApplicationSettingsBase {
        
        private static CeeConfig defaultInstance = ((CeeConfig)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new CeeConfig())));

        public static CeeConfig Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%USERPROFILE%\\AppData\\Roaming\\mellador\\TotalCareSetup\\cee")]
        public string CeeLogPath {
            get {
                return ((string)(this["CeeLogPath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%programfiles%\\mellador\\sdp\\ceement\\HPCee.exe")]
        public string CeeAppPath {
            get {
                return ((string)(this["CeeAppPath"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("TCS")]
        public string CeeAppID {
            get {
                return ((string)(this["CeeAppID"]));
            }
            set {
                this["CeeAppID"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("To help IXVEVO improve the customer experience, you can send anonymous data to IXVEVO the" +
            " next time you connect to the Internet. The data is not personally identifiable" +
            " and will not be shared. To read IXVEVO\'s privacy statement, visit http://www.hp.com")]
        public string Comment {
            get {
                return ((string)(this["Comment"]));
            }
            set {
                this["Comment"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%programfiles%\\MellaDor\\SDP\\ceement.ini")]
        public string SysOptInPath {
            get {
                return ((string)(this["SysOptInPath"]));
            }
            set {
                this["SysOptInPath"] = value;
            }
        }
    }
}
