namespace GaltaRa.AIManager.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AIM_MSFS_ONLYLOADOCI
        {
            get
            {
                return ((bool)(this["AIM_MSFS_ONLYLOADOCI"]));
            }
            set
            {
                this["AIM_MSFS_ONLYLOADOCI"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AIM_RecompileAirportsInNonOCIFlightplans
        {
            get
            {
                return ((bool)(this["AIM_RecompileAirportsInNonOCIFlightplans"]));
            }
            set
            {
                this["AIM_RecompileAirportsInNonOCIFlightplans"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int AIM_UserID
        {
            get
            {
                return ((int)(this["AIM_UserID"]));
            }
            set
            {
                this["AIM_UserID"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FlightSimulator_MSFS_PackagePath
        {
            get
            {
                return ((string)(this["FlightSimulator_MSFS_PackagePath"]));
            }
            set
            {
                this["FlightSimulator_MSFS_PackagePath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FlightSimulator_Path
        {
            get
            {
                return ((string)(this["FlightSimulator_Path"]));
            }
            set
            {
                this["FlightSimulator_Path"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FlightSimulator_Version
        {
            get
            {
                return ((string)(this["FlightSimulator_Version"]));
            }
            set
            {
                this["FlightSimulator_Version"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int Flightplan_Compiler_Activity_Min
        {
            get
            {
                return ((int)(this["Flightplan_Compiler_Activity_Min"]));
            }
            set
            {
                this["Flightplan_Compiler_Activity_Min"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int Flightplan_Compiler_Activity_Max
        {
            get
            {
                return ((int)(this["Flightplan_Compiler_Activity_Max"]));
            }
            set
            {
                this["Flightplan_Compiler_Activity_Max"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Flightplan_Compiler_UseALRAZO
        {
            get
            {
                return ((bool)(this["Flightplan_Compiler_UseALRAZO"]));
            }
            set
            {
                this["Flightplan_Compiler_UseALRAZO"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InstalledFlightplans_DatabaseOnly
        {
            get
            {
                return ((bool)(this["InstalledFlightplans_DatabaseOnly"]));
            }
            set
            {
                this["InstalledFlightplans_DatabaseOnly"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastDownloadpath
        {
            get
            {
                return ((string)(this["LastDownloadpath"]));
            }
            set
            {
                this["LastDownloadpath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OCIOnly
        {
            get
            {
                return ((bool)(this["OCIOnly"]));
            }
            set
            {
                this["OCIOnly"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OCI_LastValidPath_MSFS
        {
            get
            {
                return ((string)(this["OCI_LastValidPath_MSFS"]));
            }
            set
            {
                this["OCI_LastValidPath_MSFS"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OCI_LastValidPath_P3D
        {
            get
            {
                return ((string)(this["OCI_LastValidPath_P3D"]));
            }
            set
            {
                this["OCI_LastValidPath_P3D"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OCI_MANUALDOWNLOADS_ALLOW
        {
            get
            {
                return ((bool)(this["OCI_MANUALDOWNLOADS_ALLOW"]));
            }
            set
            {
                this["OCI_MANUALDOWNLOADS_ALLOW"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OCI_MSFS_DISABLESERVICES
        {
            get
            {
                return ((bool)(this["OCI_MSFS_DISABLESERVICES"]));
            }
            set
            {
                this["OCI_MSFS_DISABLESERVICES"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OCI_MSFS_Use2048Texture
        {
            get
            {
                return ((bool)(this["OCI_MSFS_Use2048Texture"]));
            }
            set
            {
                this["OCI_MSFS_Use2048Texture"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OCI_ONLYFREEWARE
        {
            get
            {
                return ((bool)(this["OCI_ONLYFREEWARE"]));
            }
            set
            {
                this["OCI_ONLYFREEWARE"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OCI_UseGVPFile
        {
            get
            {
                return ((bool)(this["OCI_UseGVPFile"]));
            }
            set
            {
                this["OCI_UseGVPFile"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://files.example/")]
        public string Server_FilesURL
        {
            get
            {
                return ((string)(this["Server_FilesURL"]));
            }
            set
            {
                this["Server_FilesURL"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://s3.eu-central-1.amazonaws.com")]
        public string Server_S3ServiceURL
        {
            get
            {
                return ((string)(this["Server_S3ServiceURL"]));
            }
            set
            {
                this["Server_S3ServiceURL"] = value;
            }
        }
    }
}
