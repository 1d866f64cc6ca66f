/*
 * Maintenance and installation tools for the controller, working over its shared collections of
 * installed and online flightplans, airports, sim objects and fltsims. The search methods each
 * walk one of these collections and return a new list, so the caller owns the result and the
 * source collections are not changed; the exceptions are the fault check, which runs each fltsim's
 * error check and so updates its Faulty state, and the registration removal, which edits a plan
 * and recompiles it. Installation runs in a fixed order: download into a temporary online folder,
 * unpack the ZIP into a temporary flightplan folder, check for errors, mark repaints already
 * present, then show the modal installation window. Most steps catch their own exceptions and log
 * them, so a failing item is skipped rather than stopping the whole operation.
 */
using GaltaRa.AIManager.Classes;
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.View;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.Errors;
using GaltaRa.Common.FlightSimulator.Airports;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using GaltaRa.Common.FlightSimulator.SimObjects.Enum;
using GaltaRa.Common.Flightplans;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.Flightplans.Configuration.Enum;
using GaltaRa.Databases.Combined;
using GaltaRa.Databases.Models;
using GaltaRa.Utilities.Systems;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;

namespace GaltaRa.AIManager.Controller
{
    /**
     * Main controller for the tools
     */
    internal partial class AIManagerController
    {
        /**
         * Removes a registration from a flightplan
         */
        internal void removeRegistrationFromFlightplan(String reg, InstalledFlightplan installedFlightplan)
        {
            // Anything other than an explicit Yes cancels, so closing the dialog leaves the plan
            // unchanged.
            if (MessageBox.Show("Are you sure you want to delete " + reg + " from " + installedFlightplan.File.Name, "Confirm", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            AIManagerLogger.log("Remove " + reg + " from " + installedFlightplan.File.Name);
            try
            {
                // Single throws if the registration appears zero times or more than once; the
                // catch below then logs it and nothing is recompiled.
                Registration removeableRegistration = installedFlightplan.Flightplan.Schedule.Aircraft.Where(n => n.Registration == reg).Single();
                // The owning variation must also be unique; if two variations held the same
                // registration object, Single would throw here after nothing had been changed yet.
                Variation_Installed remVariation = installedFlightplan.Flightplan.Schedule.Variations.Where(n => n.Registrations.Contains(removeableRegistration)).Single();
                remVariation.RemoveRegistation(removeableRegistration);

                AIManagerLogger.logStackTrace("\t removed registration");

                // A variation left with no registrations is dropped before recompiling, so the
                // compiled plan never contains an empty variation.
                if (remVariation.Registrations.ToList().Count() == 0)
                {
                    installedFlightplan.Flightplan.Schedule.RemoveVariation(remVariation);
                }
                // Recompiling only happens on the success path; any failure above leaves the plan
                // as it was in memory up to the point of the exception.
                recompileFlightplan(installedFlightplan);
                AIManagerLogger.logStackTrace("\t recompile flightplan");
            }
            catch (Exception e)
            {
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
        }

        /**
         * Finds the installed flightplans that contain a registration
         */
        internal List<InstalledFlightplan> findFlightplanBasedOnRegistration(String registration)
        {
            // A plan is added once per matching aircraft entry, so a plan that lists the same
            // registration twice appears twice in the result.
            List<InstalledFlightplan> plans = new List<InstalledFlightplan>();
            foreach (InstalledFlightplan i in InstalledFlightplans)
            {
                foreach (Registration r in i.Flightplan.Schedule.Aircraft)
                {
                    if (r.Registration.Equals(registration))
                    {
                        plans.Add(i);
                    }
                }
            }
            return plans;
        }

        /**
         * Finds all airports without any BGL files
         */
        internal List<Airport> findMissingAirports()
        {
            // ICAO codes already returned, used to keep only the first airport seen for each code
            // when the airport list holds several entries with that code.
            List<String> airportCodes = new List<string>();
            List<Airport> ret = new List<Airport>();
            foreach (Airport_FlightSimulator airport in Airports)
            {
                // Null entries are skipped; only airports with zero BGL files count as missing.
                if (airport != null && airport.AirportBGLs.Count == 0)
                {
                    if (!airportCodes.Contains(airport.ICAO))
                    {
                        airportCodes.Add(airport.ICAO);
                        ret.Add(airport);
                    }
                }
            }
            return ret;
        }

        /**
         * finds inslled flightplans that are setup for the same airline
         */
        internal List<InstalledFlightplan> getDuplicateInstalledFlightplans()
        {
            // Each plan is compared only with plans seen earlier. For plans A, B and C of one
            // airline: B matches A and gives [B, A]; C matches A first and A is already present,
            // giving [B, A, C].
            List<InstalledFlightplan> duplicateFlightplans = new List<InstalledFlightplan>();
            List<InstalledFlightplan> alreadyChecked = new List<InstalledFlightplan>();
            foreach (InstalledFlightplan i in InstalledFlightplans)
            {
                foreach (InstalledFlightplan j in alreadyChecked)
                {
                    try
                    {
                        // A plan whose airline can't be compared throws here; the catch skips that
                        // pair and the loop carries on with the next earlier plan.
                        if (i.Airline.Equals(j.Airline))
                        {
                            duplicateFlightplans.Add(i);
                            if (!duplicateFlightplans.Contains(j))
                            {
                                duplicateFlightplans.Add(j);
                            }
                            // Stopping at the first match adds the current plan only once; it
                            // cannot already be in the list because it is only seen as an earlier
                            // plan from the next pass on.
                            break;
                        }
                    }
                    catch
                    {
                        // can't check flightplan. Ignore
                    }
                }
                alreadyChecked.Add(i);
            }
            try
            {
                // Sorting needs the plans to be comparable; if it throws, the list is returned in
                // discovery order.
                duplicateFlightplans.Sort();
            }
            catch
            {
                // Can't sort list. Ignore
            }
            return duplicateFlightplans;
        }

        /// <summary>
        /// Returns online flightplans that are neither assigned nor outdated, sorted. Any exception
        /// while reading or sorting the online list shows a prompt and returns whatever was
        /// gathered so far, possibly unsorted.
        /// </summary>
        internal List<OnlineFlightplan> findUnassignedOnlineFlightplans()
        {
            List<OnlineFlightplan> ret = new List<OnlineFlightplan>();
            try
            {
                foreach (OnlineFlightplan onlineFlightplan in OnlineFlightplans)
                {
                    if (!onlineFlightplan.Assigned && !onlineFlightplan.Outdated)
                    {
                        ret.Add(onlineFlightplan);
                    }
                }
                ret.Sort();
            }
            catch
            {
                MessageBox.Show("Check online first!");
            }
            return ret;
        }

        /**
         * Finds all fltsims that are faulty based on the installed flightsim and fs version
         */
        internal List<Fltsim> findFautyFltsim()
        {
            AIManagerLogger.log("Perform Error Check on all Fltsims");
            List<Fltsim> ret = new List<Fltsim>();
            foreach (SimObject simObject in SimObjects)
            {
                try
                {
                    // Database entries for each OCI entry of this sim object; when there is no OCI
                    // information the list stays empty and every fltsim gets the basic check
                    // without a model.
                    List<ModelDBEntry> model = new List<ModelDBEntry>();
                    if (simObject.OCIInformation != null)
                    {
                        foreach (OCISimObjectEntry ent in simObject.OCIInformation.Entries)
                        {
                            model.Add(combinedDB.getModelByIdentifyer(ent.ID));
                        }
                    }

                    foreach (Fltsim fltsim in simObject.CFG.Entries)
                    {
                        if (model.Count > 0)
                        {
                            try
                            {
                                // First the model whose identifier equals the fltsim description
                                // is tried; if there is not exactly one, or the check throws, the
                                // model whose folder equals the fltsim model folder is tried
                                // instead.
                                try
                                {
                                    fltsim.CheckForErrors(model.Where(n => n.Identifyer == fltsim.Description).Single(), FS_Selected);
                                }
                                catch
                                {
                                    fltsim.CheckForErrors(model.Where(n => n.Folder != null && fltsim.Model != null && n.Folder.Equals(fltsim.Model)).Single(), FS_Selected);
                                }
                            }
                            catch (Exception e)
                            {
                                AIManagerLogger.logStackTrace("Could not perform detailed test on: "+fltsim.Title);
                                AIManagerLogger.logStackTrace(e.Message);
                                AIManagerLogger.logStackTrace(e.StackTrace);
                                // Both lookups failed, so the fltsim still gets the basic check
                                // without database data rather than being skipped.
                                fltsim.CheckForErrors(null, FS_Selected);
                            }
                        }
                        else
                        {
                            fltsim.CheckForErrors(null, FS_Selected);
                        }
                        // Faulty is read after the check has run on this fltsim, so only entries
                        // that failed the current check are returned.
                        if (fltsim.Faulty)
                        {
                            ret.Add(fltsim);
                        }
                    }
                }
                catch (Exception e)
                {
                    // An error outside the per-fltsim handling skips the rest of this sim object's
                    // entries, while fltsims already added stay in the result.
                    AIManagerLogger.logStackTrace("Error: " + simObject);
                    AIManagerLogger.logStackTrace(e.Message);
                    AIManagerLogger.logStackTrace(e.StackTrace);
                }
            }
            return ret;
        }

        /**
         * find a substitute based on the installed flightsim for a certain search filter
         */
        internal List<Fltsim> findSubstitute(Variation_Setup ac, IReadOnlyList<FltsimEntry> search)
        {
            List<Fltsim> ret = new List<Fltsim>();
            foreach (Fltsim flt in Fltsims)
            {
                // Candidates whose aircraft type code matches the variation's are filtered; when
                // both entries and the title exist but the codes differ, the fltsim is skipped
                // entirely.
                if (flt.AircraftDBEntry != null && ac.DBEntry != null && flt.AircraftDBEntry.Title != null && flt.AircraftDBEntry.Title.Code.Equals(ac.DBEntry.Title.Code))
                {
                    // A fltsim is added once, at the first filter entry that matches, so the
                    // filter entries are OR-ed, not AND-ed.
                    foreach (FltsimEntry wanted in search)
                    {
                        string wantedValue = wanted.Value.ToString();
                        // An asterisk becomes a run of word characters: "ABC*" becomes "ABC\w*"
                        // and matches "ABC123". The pattern is not anchored, so it also matches
                        // inside a longer value.
                        string wantedValueRegex = wantedValue.Replace("*", "\\w*");
                        Regex possibleRegex = new Regex(wantedValueRegex);
                        try
                        {
                            // Single throws if the fltsim lacks the key or has it more than once;
                            // the catch treats that as no match.
                            if (possibleRegex.IsMatch(flt.Keys.Where(n => n.Key == wanted.Key).Single().Value.ToString()))
                            {
                                ret.Add(flt);
                                break;
                            }
                        }
                        catch
                        {
                            // ignore
                        }
                    }
                }
                else if (flt.AircraftDBEntry == null || ac.DBEntry == null || flt.AircraftDBEntry.Title == null)
                {
                    // Without database data the type can't be compared, so these fltsims are
                    // matched on the filter alone.
                    foreach (FltsimEntry wanted in search)
                    {
                        string wantedValue = wanted.Value.ToString();
                        string wantedValueRegex = wantedValue.Replace("*", "\\w*");
                        Regex possibleRegex = new Regex(wantedValueRegex);
                        try
                        {
                            if (possibleRegex.IsMatch(flt.Keys.Where(n => n.Key == wanted.Key).Single().Value.ToString()))
                            {
                                ret.Add(flt);
                                break;
                            }
                        }
                        catch
                        {
                            // ignore
                        }
                    }
                }
            }
            return ret;
        }

        /**
         * same as findSubstitute, but based on the string instead of a filter
         */
        internal List<Fltsim> findSubsitutesByPatters(Variation_Setup ac, String search)
        {
            ObservableCollection<FltsimEntry> filter = new ObservableCollection<FltsimEntry>();
            // The pattern string is a list of key=value pairs separated by '|', for example
            // "title=Boeing*|atc_airline=Sample" gives a title filter and an airline filter. Keys
            // are matched ignoring case, and unknown keys are skipped.
            String[] parts = search.Split('|');
            foreach (String part in parts)
            {
                String[] keyPart = part.Split(new char[] { '=' });
                switch (keyPart[0].ToLower())
                {
                    case "title":
                        // Only the text between the first and second '=' is used as the value.
                        filter.Add(new FltsimEntry(FltsimKey.Title, keyPart[1]));
                        break;

                    case "atc_airline":
                        filter.Add(new FltsimEntry(FltsimKey.ATC_AIRLINE, keyPart[1]));
                        break;
                }
            }
            return findSubstitute(ac, filter);
        }

        /**
         * finds a simobject based on a model folder and a filename
         */
        private List<SimObject> findSimObjectBasedOnModel(String folder, String name)
        {
            List<SimObject> ret = new List<SimObject>();
            foreach (SimObject sim in SimObjects)
            {
                foreach (Model model in sim.Models)
                {
                    // Folder names are lower-cased and stripped of "model." and "model", so
                    // "Model.Heavy" compares as "heavy"; the wanted folder is only lower-cased.
                    if (model.Folder.ToLower().Replace("model.", "").Replace("model", "").Equals(folder.ToLower()))
                    {
                        foreach (String file in model.Files)
                        {
                            // A name matches "<name>.mdl" exactly, or with a trailing '*' any file
                            // starting with the rest, so "b73*" matches "b738.mdl". A sim object
                            // is added once per matching file, so it can appear several times.
                            if (file.ToLower().Equals(name.ToLower() + ".mdl"))
                            {
                                ret.Add(sim);
                            }
                            else if (name.EndsWith("*") && file.ToLower().StartsWith(name.Substring(0, name.Length - 1).ToLower()))
                            {
                                ret.Add(sim);
                            }
                        }
                    }
                }
            }
            return ret;
        }

        private Fltsim findFltsimByTitle(String title)
        {
            foreach (Fltsim flt in Fltsims)
            {
                // Returns the first fltsim with exactly this title, compared case-sensitively, or
                // null when none matches.
                if (flt != null && flt.Title != null && flt.Title.Equals(title))
                {
                    return flt;
                }
            }
            return null;
        }

        /**
         * reads a BGL as byte[]
         */
        private byte[] readBGL(String location, int maxSize, int minSize)
        {
            // Stays null when the file size falls outside the inclusive range minSize to maxSize,
            // for example a 1200-byte file with maxSize 1000.
            byte[] result = null;
            // FileShare.None opens the file exclusively, so this throws if another process has it
            // open.
            using (FileStream f = new FileStream(location, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                if (f.Length <= maxSize && f.Length >= minSize)
                {
                    BinaryReader br = new BinaryReader(f);
                    br.BaseStream.Position = 0;

                    result = br.ReadBytes((int)f.Length);
                    br.Close();
                }
            }

            return result;
        }

        /**
         * reads a file as byte[]
         */
        private byte[] readBGL(FileInfo file)
        {
            // Reads the whole file with no size limit, opened exclusively like the overload above.
            using (FileStream f = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                BinaryReader br = new BinaryReader(f);
                br.BaseStream.Position = 0;
                byte[] result = br.ReadBytes((int)f.Length);
                br.Close();

                return result;
            }
        }

        ///////////////////////////
        ///
        /// Installation
        ///
        ///////////////////////////

        /**
         * installs an online flightplan
         */
        internal void installOnlineFlightplan(OnlineFlightplan plan)
        {
            try
            {
                // The plan is stored in the controller field before any work starts and stays set
                // after the method returns, including on failure.
                currentlyInstalledOnlineFlightplan = plan;

                Folder.Create(AIGAIM_FOLDER_TEMP_ONLINE);

                // The download target is inside the temporary online folder created just above, so
                // the folder must exist first.
                this.download(plan, Path.Combine(AIGAIM_FOLDER_TEMP_ONLINE, plan.Filename));

                // Installs from the plan's DownloadLocation rather than from the path given to the
                // download; the URL is passed on as the plan's ZIP source.
                this.installZIPFlightplan(plan.DownloadLocation, plan.URL);

                // Reached only if nothing above threw. The ZIP install catches its own errors and
                // ends in a modal window, so the temporary folder is removed only after that
                // window closes.
                Folder.Delete(AIGAIM_FOLDER_TEMP_ONLINE);
            }
            catch (Exception e)
            {
                AIManagerLogger.log("Unable to install: " + plan.Airline);
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
        }

        /**
         * Installs a ZIP flightplan
         */
        internal void installZIPFlightplan(String location, String sourceURL)
        {
            try
            {
                Flightplan_Setup setup = unpackZIPFlightplan(location, sourceURL);

                // A setup with any errors is not installed; all error codes and messages are
                // joined into one message box.
                if (setup.Errors.Count > 0)
                {
                    String errorMessage = "Flightplan contains error! Unable to install it: ";
                    foreach (FlightplanError err in setup.Errors)
                    {
                        errorMessage += "\n" + err.Code + " - " + err.Message;
                    }
                    MessageBox.Show(errorMessage);
                    return;
                }

                installFlightplan(setup);
            }
            catch (Exception e)
            {
                AIManagerLogger.log("Unable to install plan from ZIP");
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
        }

        /**
         * unpacks a ZIP plan
         */
        private Flightplan_Setup unpackZIPFlightplan(String location, String sourceURL)
        {
            try
            {
                // The loader works inside the temporary flightplan folder, which is where the logo
                // files checked below are read from.
                Flightplan_Setup flightplan = FlightplanLoader.LoadFromZIPV2(combinedDB, airportDB, AIGAIM_FOLDER_TEMP_FLIGHTPLAN, FS_Selected, location);
                flightplan.ZIPSourceURL = sourceURL;
                // The plan is always tagged with the simulator currently selected, whatever type
                // the package reported.
                if (flightplan.FSType != FS_Selected)
                {
                    flightplan.FSType = FS_Selected;
                }
                // The image found under this fixed name becomes the plan's developer logo; a
                // missing or unreadable file just leaves the logo unset.
                if (File.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLAN, "lanvora.png")))
                {
                    try
                    {
                        BitmapImage image = new BitmapImage();
                        using (var stream = new MemoryStream(File.ReadAllBytes(Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLAN, "lanvora.png"))))
                        {
                            image.BeginInit();
                            image.StreamSource = stream;
                            // OnLoad decodes the pixels during EndInit, so the memory stream can
                            // be disposed when the using block ends; Freeze makes the image
                            // read-only and usable from other threads.
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.EndInit();
                            image.Freeze();
                        }
                        flightplan.DeveloperLogo = image;
                    }
                    catch
                    {
                        // ignore error - no flightplan logo
                    }
                }

                // The same loading steps apply to the airline logo, read from logo.png in the same
                // folder.
                if (File.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLAN, "logo.png")))
                {
                    try
                    {
                        BitmapImage image = new BitmapImage();
                        using (var stream = new MemoryStream(File.ReadAllBytes(Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLAN, "logo.png"))))
                        {
                            image.BeginInit();
                            image.StreamSource = stream;
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.EndInit();
                            image.Freeze();
                        }
                        flightplan.AirlineLogo = image;
                    }
                    catch
                    {
                        // ignore error - no airline logo
                    }
                }
                return flightplan;
            }
            catch (Exception e)
            {
                AIManagerLogger.log("unable to load Flightplan from ZIP");
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
                // The failure is logged here and passed on, so the ZIP install's catch stops the
                // installation.
                throw e;
            }
        }

        /**
         * Installs a flightplan
         */
        private void installFlightplan(Flightplan_Setup flightplan)
        {
            if (flightplan.FlightplanConfiguration != null)
            {
                foreach (AircraftDataSet ac in flightplan.FlightplanConfiguration.AircraftDataSets)
                {
                    try
                    {
                        // A repaint whose file already sits in the temporary repaints folder is
                        // marked fully downloaded (status 100).
                        if (ac.Filename != null && File.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, ac.Filename)))
                        {
                            ac.DownloadStatus = 100;
                        }
                    }
                    catch (ArgumentException e)
                    {
                        AIManagerLogger.log("Argument Exception for path: AIGAIM_FOLDER_TEMP_REPAINTS\\" + ac.Filename);
                        AIManagerLogger.logStackTrace(e.Message);
                        AIManagerLogger.logStackTrace(e.StackTrace);
                    }
                    catch (Exception e)
                    {
                        AIManagerLogger.log("Error while checking file for: " + ac.Title);
                        AIManagerLogger.logStackTrace(e.Message);
                        AIManagerLogger.logStackTrace(e.StackTrace);
                    }
                }
            }

            foreach (Variation_Setup variation in flightplan.Schedule.Variations)
            {
                Fltsim fltsim = null;
                try
                {
                    // Exactly one fltsim must have the variation's title; none, several, or a
                    // fltsim with a null title all leave fltsim null.
                    fltsim = Fltsims.Where(n => n.Title.Equals(variation.Title)).Single();
                }
                catch
                {
                    // There is no substitute for this aircraft in the fltsim list
                }
                // Only variations that found a unique fltsim get their status set here; the rest
                // keep the status they were loaded with.
                if (fltsim != null)
                {
                    variation.Status = Status.REPAINT_MISSING;
                }
            }
            // Show Install Window
            FlightplanInstallationWindow installationWindow = new FlightplanInstallationWindow(this, flightplan);
            // ShowDialog blocks until the installation window closes, so callers continue only
            // after the user finishes with it.
            installationWindow.ShowDialog();
        }
    }
}
