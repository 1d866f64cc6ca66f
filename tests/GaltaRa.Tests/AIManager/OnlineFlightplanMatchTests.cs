/*
 * Tests how online plans are parsed from server file names, how assignOnlineInfoToLocalFlightplans
 * ties them to installed plans, and how OCI_PresetDB fills presets from them. The controller is
 * made without its constructor and is given only the collections that this method reads. The
 * installed plans come from InstalledFlightplanNameTests.identify. The preset test writes
 * Resources/AIM/OCIPresets.xml under the dir that AIManagerCwd.Run passes in. The collection
 * attribute stops these tests from running in parallel with others in the same collection.
 */
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.OCI.Flightplans;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Classes.OnlineFlightplans.Developer;
using GaltaRa.AIManager.Controller;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Databases.AirlineStatus;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

namespace GaltaRa.Tests.AIManager
{
    /// <summary>
    /// Online plans come from the names of the files the server lists; they are matched to the
    /// installed plans and to the OCI presets.
    /// </summary>
    [Collection("AIManagerCwd")]
    public class OnlineFlightplanMatchTests
    {
        static OnlineFlightplan online(string filename)
        {
            // Every plan gets a loopback URL, the bare file name that is parsed, and the same
            // "LANVORA" argument that begins each name.
            return new OnlineOCIReadyFlightplan("http://127.0.0.1/" + filename, filename, "LANVORA");
        }

        [Fact]
        public void OnlineNames_AirlineTypeSeasonVersion()
        {
            // The name is split at underscores. "(MIL)" after the airline gives the type, "Winter"
            // gives TimeOfYear 4, "2023-24" keeps its first year, and the "v3" suffix gives
            // version 3.
            OnlineFlightplan plan = online("LANVORA_DLH(MIL)_Winter_2023-24v3.zip");
            Assert.Equal("DLH", plan.Airline);
            Assert.Equal(FlightplanType.MILITARY, plan.FPType);
            Assert.Equal(2023, plan.Season.Year);
            Assert.Equal(4, plan.Season.TimeOfYear);
            Assert.Equal(3, plan.Version);
            Assert.Equal(AirlineStatus.NORMAL, plan.AirlineStatus.Status);
            // An unknown tag gives a scheduled plan; a fourth part is the version
            plan = online("LANVORA_EWG(XYZ)_Summer_2023_2.zip");
            Assert.Equal(FlightplanType.SCHEDULED, plan.FPType);
            Assert.Equal(2023, plan.Season.Year);
            Assert.Equal(2, plan.Version);
            // A "b" suffix gives a fractional version: b5 reads as 0.5. The next test relies on
            // this value when it matches the installed beta.
            Assert.Equal(0.5, online("LANVORA_DLH_Summer_2023b5.zip").Version);
            // An upper-case suffix is read and removed like a lower-case one
            plan = online("LANVORA_DLH_Summer_2023V2.zip");
            Assert.Equal(2023, plan.Season.Year);
            Assert.Equal(2, plan.Version);
        }

        [Fact]
        public void AssignOnlineInfo_NewerOnlinePlansBecomeReplacements()
        {
            // GetUninitializedObject skips the constructor, so every field is unset except those
            // assigned below. The method under test must read nothing else.
            AIManagerController controller = (AIManagerController)RuntimeHelpers.GetUninitializedObject(typeof(AIManagerController));
            InstalledFlightplan dlh = InstalledFlightplanNameTests.identify("Traffic_LANVORA_DLH_Summer_2023b5.bgl");
            InstalledFlightplan condor = InstalledFlightplanNameTests.identify("Traffic_LANVORA_Condor_Summer_2022.bgl");
            InstalledFlightplan berlin = InstalledFlightplanNameTests.identify("Traffic_LANVORA_Air Berlin_Summer_2010.bgl");
            InstalledFlightplan oldName = InstalledFlightplanNameTests.identify("Traffic_LANVORA_Germania_Summer_2017.bgl");
            InstalledFlightplan newName = InstalledFlightplanNameTests.identify("Traffic_LANVORA_Nordic_Summer_2018.bgl");
            InstalledFlightplan representative = InstalledFlightplanNameTests.identify("Traffic_LANVORA_EWG_Representative.bgl");
            // A null entry is placed first, so the method has to pass over nulls in the installed
            // list.
            controller.InstalledFlightplans = new ObservableCollection<InstalledFlightplan> { null, dlh, condor, berlin, oldName, newName, representative };

            OnlineFlightplan sameBeta = online("LANVORA_DLH_Summer_2023b5.zip");
            // "CON-DOR" against the installed "Condor" exercises the hyphen and case rule. Winter
            // 2022 follows Summer 2022, so it is the later season.
            OnlineFlightplan condorWinter = online("LANVORA_CON-DOR_Winter_2022.zip");
            OnlineFlightplan condorOlder = online("LANVORA_Condor_Summer_2021.zip");
            OnlineFlightplan berlinNewer = online("LANVORA_AirBerlin_Summer_2011.zip");
            OnlineFlightplan bought = online("LANVORA_Nordic_Summer_2019.zip");
            // This status entry links the old name Germania to the new name Nordic, so one online
            // plan is compared with both installed plans.
            bought.AirlineStatus = new AirlineStatusDBEntry { Airline = "Germania", NewName = "Nordic", Status = AirlineStatus.Bought };
            OnlineFlightplan ewg = online("LANVORA_EWG_Summer_2024.zip");
            controller.OnlineFlightplans = new ObservableCollection<OnlineFlightplan> { sameBeta, condorWinter, condorOlder, berlinNewer, bought, ewg };
            // The defunct list is held apart from each plan's own status, and Air Berlin is marked
            // defunct only here.
            controller.DefunctAirlines = new List<AirlineStatusDBEntry> { new AirlineStatusDBEntry { Airline = "Air Berlin", Status = AirlineStatus.Defunct } };

            controller.assignOnlineInfoToLocalFlightplans();

            // The same beta online is no newer than the installed one
            Assert.Empty(dlh.Replacements);
            Assert.True(sameBeta.Outdated);
            Assert.Equal(InstalledFlightplanStatus.OK, dlh.Status);
            // Names match ignoring case and hyphens; a later season replaces, an earlier one is outdated
            Assert.Equal(new[] { condorWinter }, condor.Replacements);
            Assert.Same(condor, condorWinter.AssignedFlightplan);
            Assert.True(condorOlder.Outdated);
            Assert.Equal(InstalledFlightplanStatus.OUTDATED, condor.Status);
            // A defunct airline gets no replacement
            Assert.True(berlin.Defunct);
            Assert.Empty(berlin.Replacements);
            Assert.Equal(InstalledFlightplanStatus.DEFUNCT, berlin.Status);
            // A bought airline replaces the plans of its old and its new name; the old one is defunct
            Assert.Equal(new[] { bought }, oldName.Replacements);
            Assert.Equal(new[] { bought }, newName.Replacements);
            Assert.True(oldName.Defunct);
            Assert.False(newName.Defunct);
            // Representative plans are not matched
            Assert.Empty(representative.Replacements);
            // Assigned stays false because the only installed EWG plan is a representative one.
            Assert.False(ewg.Assigned);
        }

        [Fact]
        public void Presets_AirlinesMatchedToOCIPlans()
        {
            AIManagerCwd.Run(dir =>
            {
                Directory.CreateDirectory(Path.Combine(dir, "Resources", "AIM"));
                File.WriteAllText(Path.Combine(dir, "Resources", "AIM", "OCIPresets.xml"),
                    "<Presets><Preset name=\"Europe\"><Airline name=\"Luft Hansa\"/><Airline name=\"Condor\"/><Airline name=\"Missing\"/></Preset>" +
                    "<Preset name=\"Asia\"><Airline name=\"ANA\"/></Preset></Presets>");
                OnlineFlightplan dlh = online("LANVORA_LuftHansa_Summer_2023.zip");
                OnlineFlightplan dlhOld = online("LANVORA_LuftHansa_Summer_2022.zip");
                OnlineFlightplan condor = online("LANVORA_Condor_Summer_2023.zip");
                condor.OCI = false;

                // dlh and dlhOld both match "Luft Hansa". condor has OCI set to false, and
                // "Missing" and "ANA" have no plan at all.
                OCI_PresetDB presets = new OCI_PresetDB(new List<OnlineFlightplan> { dlh, dlhOld, condor });

                // The presets keep the order they have in the XML file.
                Assert.Equal(new[] { "Europe", "Asia" }, presets.Presets.Select(n => n.Name));
                // Case and spaces are ignored, the first OCI plan wins, others are left out
                Assert.Equal(new[] { dlh }, presets.Presets[0].Flightplans);
                Assert.Empty(presets.Presets[1].Flightplans);
            });
        }
    }
}
