using GaltaRa.Common.Logger;
using GaltaRa.Databases.Combined;
using GaltaRa.Utilities.Systems;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GaltaRa.Common.FlightSimulator.SimObjects
{
    /// <summary>
    /// An aircraft.cfg: its [fltsim.x] sections as Fltsim entries and the general sections.
    /// Changes go into the INI in memory; backupAndSave() writes the file after copying the old
    /// one to aircraft.cfg.bak.
    /// </summary>
    public abstract class AircraftCFG
    {
        private const string FLTSIM_SECTION_PREFIX = "fltsim.";
        private const string RADIO_SECTION = "Radios";

        public INI AircraftCFGFile { get; private set; }
        public string Folder { get; set; }
        public SimObject SimObject { get; set; }
        public ObservableCollection<Fltsim> Entries { get; private set; } = new ObservableCollection<Fltsim>();

        public string Filename
        {
            get { return AircraftCFGFile.file; }
        }

        protected AircraftCFG(INI ini, string folder)
        {
            this.AircraftCFGFile = ini;
            this.Folder = folder;
        }

        /// <summary>
        /// Creates the engine's Fltsim for a section of this file
        /// </summary>
        protected abstract Fltsim createFltsim(string sectionName);

        /// <summary>
        /// Reads the file and builds one Fltsim per [fltsim.x] section, in file order. With a
        /// database, each fltsim gets the aircraft entry of its title.
        /// </summary>
        public void readCFGFiles(CombinedDB aircraftDB)
        {
            AircraftCFGFile.Open();
            Entries.Clear();
            foreach (string section in AircraftCFGFile.GetSectionsMatching(FLTSIM_SECTION_PREFIX))
            {
                Fltsim fltsim = createFltsim(section);
                if (aircraftDB != null)
                {
                    try
                    {
                        fltsim.AircraftDBEntry = aircraftDB.getEntry(fltsim.Title);
                    }
                    catch
                    {
                        fltsim.AircraftDBEntry = null;
                    }
                }
                Entries.Add(fltsim);
            }
        }

        public void reload(CombinedDB aircraftDB)
        {
            readCFGFiles(aircraftDB);
        }

        public bool HasRadioSection
        {
            get { return AircraftCFGFile.HasSection(RADIO_SECTION); }
        }

        /// <summary>
        /// Adds the default [Radios] section AI traffic needs to talk to ATC and saves the file
        /// </summary>
        public void AddRadioSection()
        {
            if (HasRadioSection)
            {
                return;
            }
            AircraftCFGFile[RADIO_SECTION, "Audio.1"] = "1";
            AircraftCFGFile[RADIO_SECTION, "Com.1"] = "1, 0";
            AircraftCFGFile[RADIO_SECTION, "Com.2"] = "1, 0";
            AircraftCFGFile[RADIO_SECTION, "Nav.1"] = "1, 0, 0";
            AircraftCFGFile[RADIO_SECTION, "Nav.2"] = "1, 0, 0";
            AircraftCFGFile[RADIO_SECTION, "Adf.1"] = "1";
            AircraftCFGFile[RADIO_SECTION, "Transponder.1"] = "1";
            AircraftCFGFile[RADIO_SECTION, "Marker.1"] = "1";
            backupAndSave();
        }

        /// <summary>
        /// Numbers the [fltsim.x] sections 0, 1, 2 ... in file order, without gaps, and saves the file
        /// </summary>
        public void renumberFltsims()
        {
            renumber();
            backupAndSave();
        }

        /// <summary>
        /// Renumbers the sections in file order and gives each entry its new section name
        /// </summary>
        private void renumber()
        {
            List<string> order = AircraftCFGFile.GetSectionsMatching(@"fltsim\.\d+$").Select(n => n.ToLower()).ToList();
            AircraftCFGFile.RenumberSections("fltsim");
            foreach (Fltsim entry in Entries)
            {
                int index = entry.SectionName == null ? -1 : order.IndexOf(entry.SectionName.ToLower());
                if (index >= 0)
                {
                    entry.SectionName = FLTSIM_SECTION_PREFIX + index;
                }
            }
        }

        /// <summary>
        /// Writes every key of the fltsim into its section and saves the file
        /// </summary>
        public void updateFltsim(Fltsim fltsim)
        {
            writeFltsim(fltsim);
            backupAndSave();
        }

        private void writeFltsim(Fltsim fltsim)
        {
            foreach (KeyValuePair<string, string> pair in fltsim.AllValues)
            {
                AircraftCFGFile[fltsim.SectionName, pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Adds the fltsim as the next [fltsim.x] section, lists it in Entries and saves the file
        /// </summary>
        public void addNewAircraft(Fltsim fltsim)
        {
            int next = 0;
            foreach (string section in AircraftCFGFile.GetSectionsMatching(FLTSIM_SECTION_PREFIX))
            {
                int nr;
                if (int.TryParse(section.Substring(FLTSIM_SECTION_PREFIX.Length), out nr) && nr >= next)
                {
                    next = nr + 1;
                }
            }
            fltsim.CFG = this;
            fltsim.SectionName = FLTSIM_SECTION_PREFIX + next;
            writeFltsim(fltsim);
            Entries.Add(fltsim);
            backupAndSave();
        }

        /// <summary>
        /// Deletes the fltsim's section, numbers the remaining sections without gaps and saves the
        /// file. Unless keepTexture is set, its texture folder is deleted when no other fltsim of
        /// this file uses it.
        /// </summary>
        public void remove(Fltsim fltsim, bool keepTexture)
        {
            AircraftCFGFile.DeleteSection(fltsim.SectionName);
            Entries.Remove(fltsim);
            fltsim.CFG = null;
            fltsim.SectionName = null;

            if (!keepTexture && fltsim.Texture.Trim() != "" && !Entries.Any(n => n.Texture.Equals(fltsim.Texture, StringComparison.OrdinalIgnoreCase)))
            {
                string textureFolder = Path.Combine(Folder, "texture." + fltsim.Texture.Trim());
                try
                {
                    if (Directory.Exists(textureFolder))
                    {
                        Directory.Delete(textureFolder, true);
                    }
                }
                catch (Exception e)
                {
                    CommonLogger.log("Could not delete texture folder: " + textureFolder + " -- " + e.Message);
                }
            }

            renumber();
            backupAndSave();
        }

        /// <summary>
        /// Copies the file on disk to aircraft.cfg.bak, then writes the INI
        /// </summary>
        public void backupAndSave()
        {
            if (File.Exists(Filename))
            {
                File.Copy(Filename, Filename + ".bak", true);
            }
            AircraftCFGFile.Save();
        }

        public void SetValue(string section, string key, object value)
        {
            if (value is bool)
            {
                value = (bool)value ? "1" : "0";
            }
            AircraftCFGFile[section, key] = value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public string GetValue(string section, string key)
        {
            object value = AircraftCFGFile[section, key];
            return value == null ? null : value.ToString();
        }

        public void RemoveKey(string section, string key)
        {
            AircraftCFGFile.DeleteKey(section, key);
        }

        public void RemoveSection(string section)
        {
            AircraftCFGFile.DeleteSection(section);
        }

        /// <summary>
        /// wing_span of [airplane_geometry] in whole feet, 0 when not set
        /// </summary>
        public int Wingspace
        {
            get
            {
                double span;
                string value = GetValue("airplane_geometry", "wing_span");
                if (value != null && double.TryParse(value.Split(';')[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out span))
                {
                    return (int)Math.Floor(span);
                }
                return 0;
            }
        }

        public void UpdateWingspan(int wingspan)
        {
            SetValue("airplane_geometry", "wing_span", wingspan);
        }
    }
}
