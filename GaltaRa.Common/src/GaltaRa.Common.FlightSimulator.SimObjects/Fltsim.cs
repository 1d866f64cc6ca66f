using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.FlightSimulator.SimObjects.Enum;
using GaltaRa.Databases.Combined;
using GaltaRa.Databases.Models;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GaltaRa.Common.FlightSimulator.SimObjects
{
    /// <summary>
    /// One [fltsim.x] section of an aircraft.cfg (one livery of a SimObject).
    /// While the fltsim belongs to a CFG every property change is written into the CFG's file in
    /// memory; AircraftCFG.backupAndSave() or updateFltsim() puts it on disk.
    /// </summary>
    public abstract class Fltsim
    {
        // Key names in the order they were read or set, with their values
        private readonly List<string> keyOrder = new List<string>();
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private List<string> parkingType = new List<string>();

        public AircraftCFG CFG { get; set; }
        public string SectionName { get; set; }
        /// <summary>
        /// The flightplan variation that uses this fltsim (set when flightplans are assigned)
        /// </summary>
        public object Variation { get; set; }
        public CombinedDBEntry AircraftDBEntry { get; set; }
        public List<FltsimError> Errors { get; private set; } = new List<FltsimError>();
        public bool Faulty { get { return Errors.Count > 0; } }

        /// <summary>
        /// Reads the section of an aircraft.cfg
        /// </summary>
        protected Fltsim(AircraftCFG cfg, string sectionName)
        {
            this.CFG = cfg;
            this.SectionName = sectionName;
            readSection(cfg.AircraftCFGFile, sectionName);
        }

        /// <summary>
        /// Builds the fltsim of a repaint: the keys of the data set's section in its fltsim file,
        /// then the keys the flightplan configuration sets for the aircraft set.
        /// </summary>
        protected Fltsim(AircraftDataSet set)
        {
            if (set.Fltsim_Ini != null && set.Fltsim_Ini_Section != null)
            {
                readSection(set.Fltsim_Ini, set.Fltsim_Ini_Section);
            }
            if (set.AircraftSet != null && set.AircraftSet.Fltsims != null)
            {
                foreach (FltsimEntry entry in set.AircraftSet.Fltsims)
                {
                    addFltsimEntry(entry);
                }
            }
        }

        private void readSection(GaltaRa.Utilities.Systems.INI ini, string sectionName)
        {
            foreach (string key in ini.GetAllKeyNames(sectionName))
            {
                object value = ini[sectionName, key];
                setValue(key, value == null ? "" : value.ToString().Trim(), false);
            }
            parkingType = splitParkingTypes(getValue("atc_parking_types"));
        }

        private static List<string> splitParkingTypes(string value)
        {
            return value.Split(',').Select(n => n.Trim()).Where(n => n != "").ToList();
        }

        protected string getValue(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : "";
        }

        protected void setValue(string key, object value, bool writeThrough = true)
        {
            string text = value == null ? "" : value.ToString();
            string known = keyOrder.FirstOrDefault(n => n.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (known == null)
            {
                keyOrder.Add(key);
                known = key;
            }
            values[known] = text;
            if (writeThrough && CFG != null && SectionName != null)
            {
                CFG.SetValue(SectionName, known, text);
            }
        }

        /// <summary>
        /// All keys of the section with their values, ParkingType included as currently listed
        /// </summary>
        internal IEnumerable<KeyValuePair<string, string>> AllValues
        {
            get
            {
                if (parkingType.Count > 0 || values.ContainsKey("atc_parking_types"))
                {
                    setValue("atc_parking_types", string.Join(",", parkingType), false);
                }
                return keyOrder.Select(n => new KeyValuePair<string, string>(n, values[n])).ToList();
            }
        }

        public string Title { get { return getValue("title"); } set { setValue("title", value); } }
        public string Sim { get { return getValue("sim"); } set { setValue("sim", value); } }
        public string Model { get { return getValue("model"); } set { setValue("model", value); } }
        public string Texture { get { return getValue("texture"); } set { setValue("texture", value); } }
        public string Description { get { return getValue("description"); } set { setValue("description", value); } }
        public string Callsign { get { return getValue("atc_airline"); } set { setValue("atc_airline", value); } }
        public string ParkingCode { get { return getValue("atc_parking_codes"); } set { setValue("atc_parking_codes", value); } }
        public string UIType { get { return getValue("ui_type"); } set { setValue("ui_type", value); } }
        public string UICreatedBy { get { return getValue("ui_createdby"); } set { setValue("ui_createdby", value); } }
        public string UITyperole { get { return getValue("ui_typerole"); } set { setValue("ui_typerole", value); } }

        public bool Heavy
        {
            get { return getValue("atc_heavy").Trim() == "1"; }
            set { setValue("atc_heavy", value ? "1" : "0"); }
        }

        /// <summary>
        /// The parking types (atc_parking_types) as a list, e.g. GATE, RAMP
        /// </summary>
        public List<string> ParkingType { get { return parkingType; } }

        /// <summary>
        /// The parking types as the comma separated cfg value
        /// </summary>
        public string ParkingTypes
        {
            get { return string.Join(",", parkingType); }
            set
            {
                parkingType = splitParkingTypes(value ?? "");
                setValue("atc_parking_types", string.Join(",", parkingType));
            }
        }

        /// <summary>
        /// The searchable keys of this fltsim with their values
        /// </summary>
        public IEnumerable<FltsimEntry> Keys
        {
            get
            {
                List<FltsimEntry> ret = new List<FltsimEntry>();
                foreach (FltsimKey key in System.Enum.GetValues(typeof(FltsimKey)))
                {
                    string name = key.ToString().ToLower();
                    if (values.ContainsKey(name))
                    {
                        ret.Add(new FltsimEntry(key, values[name]));
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Sets the key of the entry to its value, replacing an existing value
        /// </summary>
        public void addFltsimEntry(FltsimEntry entry)
        {
            string name = entry.Key.ToString().ToLower();
            setValue(name, entry.Value);
        }

        public void removeFromCFG(bool keepTexture)
        {
            CFG.remove(this, keepTexture);
        }

        /// <summary>
        /// Checks that the title is set and that the texture, model and (outside MSFS) air file the
        /// fltsim names exist in the SimObject folder. With a model entry, the mandatory textures
        /// of that model must also be in the texture folder. Faulty tells whether any was found.
        /// </summary>
        public void CheckForErrors(ModelDBEntry model, FSType fsType)
        {
            Errors.Clear();
            bool msfs = fsType.ToString().ToUpper().Contains("MSFS");

            if (Title.Trim() == "")
            {
                Errors.Add(new FltsimError("title"));
            }
            if (CFG == null)
            {
                return;
            }

            string textureFolder = Path.Combine(CFG.Folder, Texture.Trim() == "" ? "texture" : "texture." + Texture.Trim());
            if (!Directory.Exists(textureFolder))
            {
                Errors.Add(new FltsimError("texture"));
            }
            else if (model != null && model.MandatoryTextureNames != null)
            {
                List<string> files = Directory.GetFiles(textureFolder).Select(n => Path.GetFileName(n).ToLower()).ToList();
                foreach (string mandatory in model.MandatoryTextureNames)
                {
                    if (!files.Any(n => n == mandatory.ToLower() || n.Split('.').First() == mandatory.ToLower()))
                    {
                        Errors.Add(new FltsimError("texture"));
                    }
                }
            }

            string modelFolder = Path.Combine(CFG.Folder, Model.Trim() == "" ? "model" : "model." + Model.Trim());
            if (!Directory.Exists(modelFolder))
            {
                Errors.Add(new FltsimError("model"));
            }

            if (!msfs && !File.Exists(Path.Combine(CFG.Folder, Sim.Trim() + ".air")))
            {
                Errors.Add(new FltsimError("sim"));
            }
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
