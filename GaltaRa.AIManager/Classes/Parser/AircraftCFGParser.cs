/*
 * Reads one aircraft configuration file into an AircraftCFG for the chosen simulator family and
 * exposes the aircraft entries it found. The constructor picks the INI reader and engine from the
 * simulator type and parses right away, so the results are ready once construction returns. Parse
 * errors are logged rather than thrown, and callers then see either no CFG or a partly filled one.
 */
using System;
using System.IO;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.Common;
using System.Collections.ObjectModel;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.MSFS;
using GaltaRa.Common.FlightSimulator.SimObjects.ESP;
using GaltaRa.Databases.Combined;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;

namespace GaltaRa.AIManager.Classes.Parser
{
    class AircraftCFGParser
    {
        AircraftCFG aircraftCFG;
        FileInfo file;
        INI ini;
        CombinedDB aircraftDB;

        /// <summary>
        /// Only MSFS2020 selects the MSFS reader and model; every other FSType is treated as
        /// Prepar3D.
        /// </summary>
        public AircraftCFGParser(FileInfo file, CombinedDB aircraftDB, FSType fstype)
        {
            this.file = file;
            this.ini = new INI(this.file.FullName);
            this.aircraftDB = aircraftDB;

            if(fstype == FSType.MSFS2020)
            {
                ini = new INI_MSFS(this.file.FullName);

                readCFG(FSGameEngine.MSFS);
            } else
            {
                ini = new INI(this.file.FullName);

                readCFG(FSGameEngine.Prepar3D);
            }
        }

        /// <summary>
        /// If the AircraftCFG constructor throws, aircraftCFG stays null. If readCFGFiles throws,
        /// the half-read object is kept.
        /// </summary>
        private void readCFG(FSGameEngine engine)
        {
            try
            {
                if (engine == FSGameEngine.Prepar3D)
                {
                    aircraftCFG = new AircraftCFG_ESP(ini, file.DirectoryName);
                }
                else if (engine == FSGameEngine.MSFS)
                {
                    aircraftCFG = new AircraftCFG_MSFS(ini, file.DirectoryName);
                }

                aircraftCFG.readCFGFiles(aircraftDB);
            }
            catch (Exception ex)
            {
                AIManagerLogger.log("Error while parsing CFG " + file.FullName + " -- " + ex.Message + " -- " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Counts the sections that the INI matches against the fltsim. pattern.
        /// </summary>
        private int fltsimCount()
        {
            return ini.GetSectionsMatching("fltsim.").Count;
        }

        /// <summary>
        /// Returns true when the fltsim numbering has a gap. Each matched section advances the
        /// expected index, so with fltsim.0 and fltsim.2 the second pass looks for fltsim.1, misses
        /// it and returns true.
        /// </summary>
        private bool fltsimNumberError()
        {
            int nr = 0;

            foreach (string name in ini.GetSectionsMatching("fltsim."))
            {
                if (ini.HasSection("fltsim." + nr.ToString()))
                {
                    nr++;
                    continue;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Never returns null: when parsing failed, the caller gets a new empty collection that is
        /// not linked to any CFG.
        /// </summary>
        public ObservableCollection<Fltsim> getAircraft()
        {
            if (aircraftCFG != null)
            {
                return aircraftCFG.Entries;
            }
            else
            {
                return new ObservableCollection<Fltsim>();
            }
        }

        public AircraftCFG getCFG()
        {
            return aircraftCFG;
        }
    }
}
