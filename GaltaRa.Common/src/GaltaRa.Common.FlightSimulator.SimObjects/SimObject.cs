using GaltaRa.Common.FlightSimulator.SimObjects.Enum;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GaltaRa.Common.FlightSimulator.SimObjects
{
    /// <summary>
    /// One SimObject folder: its aircraft.cfg, the model folders, the .air files and, for objects
    /// installed by OCI, the OCI information of its oci.xml.
    /// </summary>
    public abstract class SimObject
    {
        public AircraftCFG CFG { get; private set; }
        public List<Model> Models { get; private set; }
        public List<string> AirFiles { get; private set; }
        public OCISimObjectInformation OCIInformation { get; set; }

        protected SimObject(AircraftCFG cfg, List<Model> models, List<string> airFiles)
        {
            this.CFG = cfg;
            this.Models = models ?? new List<Model>();
            this.AirFiles = airFiles ?? new List<string>();
            cfg.SimObject = this;
        }

        public string Directory
        {
            get { return CFG.Folder; }
        }

        /// <summary>
        /// From category= of [General]: "GroundVehicle" is ground traffic, anything else aircraft
        /// </summary>
        public Category Category
        {
            get
            {
                string category = CFG.GetValue("General", "category");
                if (category != null && category.Trim().Equals("GroundVehicle", StringComparison.OrdinalIgnoreCase))
                {
                    return Category.GroundTraffic;
                }
                return Category.Aircraft;
            }
        }

        /// <summary>
        /// Sets one value of the OCI entry with the identifyer and saves the OCI information
        /// </summary>
        public void UpdateOCIInformation(string identifyer, OCIInformationType type, object value)
        {
            OCISimObjectEntry entry = OCIInformation.Entries.Where(n => n.ID == identifyer).Single();
            string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            switch (type)
            {
                case OCIInformationType.INSTALLED:
                    entry.Version = text;
                    break;
                case OCIInformationType.FOLDER:
                    entry.Modelfolder = text;
                    break;
                case OCIInformationType.AIR:
                    entry.AirFile = text;
                    break;
                case OCIInformationType.DEVELOPER:
                    entry.DeveloperName = text;
                    break;
                case OCIInformationType.HASTEXTURES:
                    entry.LocalTextures = Convert.ToBoolean(value);
                    break;
                case OCIInformationType.WITHDYNLIGHTS:
                    entry.DynamicLight = Convert.ToBoolean(value);
                    break;
                case OCIInformationType.ALPHA:
                    entry.AlphaConversion = Convert.ToBoolean(value);
                    break;
                case OCIInformationType.LMFROMALPHA:
                    entry.LMFromAlpha = Convert.ToBoolean(value);
                    break;
                case OCIInformationType.SimObject_Foldername:
                    entry.SimObject_Foldername = text;
                    break;
            }
            OCIInformation.Save();
        }

        /// <summary>
        /// Records the version of the installed AI sound set and saves the OCI information
        /// </summary>
        public void UpdateOCISoundAIInformation(double version)
        {
            OCIInformation.SOUNDAI.Version = version;
            OCIInformation.Save();
        }

        public override string ToString()
        {
            return Directory;
        }
    }
}
