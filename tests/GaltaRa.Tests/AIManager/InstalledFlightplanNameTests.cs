using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.InstalledFlightplans.Developer;
using GaltaRa.AIManager.Classes.Parser;
using GaltaRa.Common.FlightSimulator.Flightplans;
using System.IO;
using Xunit;

namespace GaltaRa.Tests.AIManager
{
    /// <summary>
    /// Installed traffic files are identified from their names alone: developer, airline, season
    /// (year, time of year 1 Spring .. 4 Winter), version and flags.
    /// </summary>
    public class InstalledFlightplanNameTests
    {
        internal static InstalledFlightplan identify(string filename)
        {
            return FilenameAnalyer.IdentifyDeveloper(new FileInfo(Path.Combine(Path.GetTempPath(), filename)), new Flightplan_Installed());
        }

        static void assertPlan(InstalledFlightplan plan, string developer, string airline, int year, int timeOfYear, double version)
        {
            Assert.Equal(developer, plan.Developer);
            Assert.Equal(airline, plan.Airline);
            Assert.Equal(year, plan.Season.Year);
            Assert.Equal(timeOfYear, plan.Season.TimeOfYear);
            Assert.Equal(version, plan.Version);
            Assert.Equal(year == 0, plan.Representative);
            Assert.True(plan.Identified);
        }

        [Fact]
        public void LANVORA_NewAndOldFormat()
        {
            // The whole prefix "LANVORA_" is dropped, and special-model tags are not read as parts
            InstalledFlightplan plan = identify("Traffic_LANVORA_DLH_Summer_2023_TFS.bgl");
            Assert.IsType<LANVORAFlightplan>(plan);
            assertPlan(plan, "LANVORA", "DLH", 2023, 2, 1);
            assertPlan(identify("Traffic_LANVORA_DLH(MIL)_Su23v3.bgl"), "LANVORA", "DLH", 2023, 2, 3);
            // A season range keeps its first year and its two-letter season
            assertPlan(identify("Traffic_LANVORA_DLH_Wi23-24.bgl"), "LANVORA", "DLH", 2023, 4, 1);
            assertPlan(identify("Traffic_LANVORA_Wi07-08_DLH.bgl"), "LANVORA", "DLH", 2007, 4, 1);
        }

        [Fact]
        public void JCAI_VersionSuffixWithAndWithoutUnderscore()
        {
            InstalledFlightplan plan = identify("Traffic_JCAI_DLH_Summer_2007_v2.bgl");
            Assert.IsType<JCAIFlightplan>(plan);
            assertPlan(plan, "JCAI", "DLH", 2007, 2, 2);
            assertPlan(identify("Traffic_JCAI_DLH_Winter_2007-08v3.bgl"), "JCAI", "DLH", 2007, 4, 3);
            assertPlan(identify("Traffic_JCAI_DLH_Summer_2007.bgl"), "JCAI", "DLH", 2007, 2, 1);
        }

        [Fact]
        public void UGA_IsRepresentativeGeneralAviation()
        {
            InstalledFlightplan plan = identify("Traffic_UltimateGA_N123AB_Summer_2023.bgl");
            Assert.IsType<UGAFlightplan>(plan);
            assertPlan(plan, "UGA", "N123AB", 0, 0, 1);
            Assert.True(plan.GeneralAviation);
        }

        [Fact]
        public void OtherDevelopers_ShortPrefixSeasonAndVersion()
        {
            // The version is removed before the name is read, and the season tokens set the season
            InstalledFlightplan plan = identify("Traffic_ABC_Lufthansa_Summer_2023_v2.bgl");
            Assert.IsType<NoDeveloperFlightplan>(plan);
            assertPlan(plan, "ABC", "Lufthansa", 2023, 2, 2);
            assertPlan(identify("Traffic_XYZ_Condor_fa2022b5.bgl"), "XYZ", "Condor", 2022, 3, 0.5);
            // No short prefix: no developer, all tokens form the airline; no season: representative
            assertPlan(identify("Traffic_Lufthansa_Cargo.bgl"), null, "LufthansaCargo", 0, 0, 1);
            // A registration as airline marks general aviation
            Assert.True(identify("Traffic_GA_D-ABCD.bgl").GeneralAviation);
        }

        [Fact]
        public void AIGFP_DeveloperFromSecondToken()
        {
            InstalledFlightplan plan = new AIGFPFLightplan(new FileInfo(Path.Combine(Path.GetTempPath(), "Traffic_AIG_Lufthansa_Winter_2023-2024.alrazo")), new Flightplan_Installed());
            assertPlan(plan, "AIG", "Lufthansa", 2023, 4, 1);
        }
    }
}
