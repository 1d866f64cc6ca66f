namespace GaltaRa.AIManager.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("GaltaRa.AIManager.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AIGAIM_FORUMTOPICSFILE
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_FORUMTOPICSFILE", resourceCulture);
            }
        }

        internal static string AIGAIM_FPDATABASE_NAME
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_FPDATABASE_NAME", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_GVP
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_GVP", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_INSTALLEDAIRPORTS_DATABASE_FILENAME
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_INSTALLEDAIRPORTS_DATABASE_FILENAME", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_MSFS_MODELBEHAVIOR_DIRECTORY
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_MSFS_MODELBEHAVIOR_DIRECTORY", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_MSFS_MODELBEHAVIOR_NAME
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_MSFS_MODELBEHAVIOR_NAME", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_MSFS_MODELBEHAVIOR_PREFIX
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_MSFS_MODELBEHAVIOR_PREFIX", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_MSFS_VISUALLIB_DIRECTORY
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_MSFS_VISUALLIB_DIRECTORY", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_MSFS_VISUALLIB_NAME
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_MSFS_VISUALLIB_NAME", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_MSFS_VISUALLIB_PREFIX
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_MSFS_VISUALLIB_PREFIX", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_NAME
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_NAME", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_NAME_BETA
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_NAME_BETA", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_ORBXPACK_DATABASE
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_ORBXPACK_DATABASE", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_PRESET_DATABASE
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_PRESET_DATABASE", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_ADDON_SOUNDAI_DATABASE
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_ADDON_SOUNDAI_DATABASE", resourceCulture);
            }
        }

        internal static string AIGAIM_OCI_FILENAME_REGEX
        {
            get
            {
                return ResourceManager.GetString("AIGAIM_OCI_FILENAME_REGEX", resourceCulture);
            }
        }

        internal static string FS_SOUND_ATC_DIRECTORY
        {
            get
            {
                return ResourceManager.GetString("FS_SOUND_ATC_DIRECTORY", resourceCulture);
            }
        }

        internal static string P3DV4_ADDON_NAME_FSReborn
        {
            get
            {
                return ResourceManager.GetString("P3DV4_ADDON_NAME_FSReborn", resourceCulture);
            }
        }

        internal static string P3DV4_ADDON_NAME_FSRebornProfessional
        {
            get
            {
                return ResourceManager.GetString("P3DV4_ADDON_NAME_FSRebornProfessional", resourceCulture);
            }
        }

        internal static string SERVER_AIMDB_RELATIVEPATH
        {
            get
            {
                return ResourceManager.GetString("SERVER_AIMDB_RELATIVEPATH", resourceCulture);
            }
        }

        internal static string SERVER_AIM_SPLACHSCREEN_MSFS_RELATIVEPATH
        {
            get
            {
                return ResourceManager.GetString("SERVER_AIM_SPLACHSCREEN_MSFS_RELATIVEPATH", resourceCulture);
            }
        }

        internal static string SERVER_AIM_SPLACHSCREEN_P3D_RELATIVEPATH
        {
            get
            {
                return ResourceManager.GetString("SERVER_AIM_SPLACHSCREEN_P3D_RELATIVEPATH", resourceCulture);
            }
        }

        internal static string SERVER_FLIGHTPLANS_LANVORA_RELATIVEPATH
        {
            get
            {
                return ResourceManager.GetString("SERVER_FLIGHTPLANS_LANVORA_RELATIVEPATH", resourceCulture);
            }
        }

        internal static string SERVER_FLIGHTPLANS_OTHER_RELATIVEPATH
        {
            get
            {
                return ResourceManager.GetString("SERVER_FLIGHTPLANS_OTHER_RELATIVEPATH", resourceCulture);
            }
        }

        internal static string SERVER_OCI_ADDON_MSFS_MODELBEHAVIOR_RELATIVPATH
        {
            get
            {
                return ResourceManager.GetString("SERVER_OCI_ADDON_MSFS_MODELBEHAVIOR_RELATIVPATH", resourceCulture);
            }
        }

        internal static string SERVER_OCI_ADDON_MSFS_VISUALLIB_RELATIVPATH
        {
            get
            {
                return ResourceManager.GetString("SERVER_OCI_ADDON_MSFS_VISUALLIB_RELATIVPATH", resourceCulture);
            }
        }
    }
}
