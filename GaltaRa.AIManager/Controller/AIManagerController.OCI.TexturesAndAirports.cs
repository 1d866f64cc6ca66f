/*
 * Patches livery textures on disk and keeps add-on aircraft and airport scenery in line with the
 * online data. The three texture methods share one pattern. Each reads overlay images from a
 * per-model folder under the sim object directory and decodes the matching DDS texture, resizing
 * it first if the sizes differ. It then merges pixels using pure magenta (R 255, G 0, B 255) as
 * the mask, writes a temporary image and converts it back to DDS with TextureConverter in place of
 * the old file. OCI_UpdateFltsimEntries brings a Fltsim in line with an aircraft data set.
 * OCI_CheckAirports decides per airport whether to install, update or skip, and calls
 * OCI_RemoveAirport before a reinstall.
 */
using GaltaRa.AIManager.Classes.OCI.Airports;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.Common;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.Flightplans.Airports;
using GaltaRa.Common.FlightSimulator.Airports;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Databases.Models;
using GaltaRa.Textures.Converter;
using GaltaRa.Textures.Files;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;

namespace GaltaRa.AIManager.Controller
{
    partial class AIManagerController
    {
        /// <summary>
        /// Stamps a dynamic-light overlay onto its texture: every overlay pixel that is not exact
        /// magenta replaces the texture pixel, so magenta works as the transparent colour.
        /// Directory.GetFiles throws if the oci.dynamiclight\&lt;Identifyer&gt; folder is missing,
        /// and that is not caught here. An overlay whose texture does not exist is skipped without
        /// a log entry.
        /// </summary>
        private void OCI_DynmiclightmapConversion(SimObject simObject, ModelDBEntry modelDBEntry, Fltsim fltsim)
        {
            string[] dynamicLightimagesFiles = Directory.GetFiles(Path.Combine(simObject.Directory, "oci.dynamiclight", modelDBEntry.Identifyer));
            foreach (string dynamicLightImageFile in dynamicLightimagesFiles)
            {
                // Keeps the name up to the first dot, so "body_t.dl.bmp" becomes "body_t" and the
                // texture looked up is texture.<Texture>\body_t.dds.
                string textureFile = new FileInfo(dynamicLightImageFile).Name.Split('.')[0];

                string textureFileFullpath = Path.Combine(simObject.Directory, "texture." + fltsim.Texture, textureFile + ".dds");
                if (File.Exists(textureFileFullpath))
                {
                    DDSImage dDSImage = new DDSImage(textureFileFullpath,255);

                    Bitmap dynm = new Bitmap(dynamicLightImageFile);
                    // The texture on disk is resized to the overlay's size and decoded again. This
                    // lets the loop below index both images with the overlay's coordinates without
                    // going out of range.
                    if (dynm.Height != dDSImage.BitmapImage.Height || dynm.Width != dDSImage.BitmapImage.Width)
                    {
                        GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Resize Lightmap to DL");
                        TextureConverter.ReziseDDS(textureFileFullpath, dynm.Width, dynm.Height);
                        dDSImage = new DDSImage(textureFileFullpath, 255);
                    }
                    Bitmap textureFileImage = dDSImage.BitmapImage;
                    for (int i = 0; i < dynm.Height;i++)
                    {
                        for(int j = 0; j < dynm.Width; j++)
                        {
                            Color p = dynm.GetPixel(j, i);
                            // Only a pixel that is exactly R 255, G 0, B 255 is left out, whatever
                            // its alpha. A near-magenta pixel such as (255, 1, 255) is still
                            // copied.
                            if(p.G != 0 || p.R != 255 || p.B != 255)
                            {
                                textureFileImage.SetPixel(j, i, p);
                            }
                        }
                    }

                    // The temporary file has a fixed name in the texture folder, so each overlay
                    // in the loop reuses and overwrites the same temp.bmp.
                    string newTextureFile = Path.Combine(simObject.Directory, "texture." + fltsim.Texture, "temp.bmp");
                    textureFileImage.Save(newTextureFile, ImageFormat.Bmp);

                    // FSX passes true and Prepar3D passes false to the converter. Any other engine
                    // value produces no DDS conversion.
                    switch (FSGameEngine)
                    {
                        case FSGameEngine.FSX:
                            TextureConverter.ConvertToDDS_DXT1_MIPs(newTextureFile, true);
                            break;
                        case FSGameEngine.Prepar3D:
                            TextureConverter.ConvertToDDS_DXT1_MIPs(newTextureFile, false);
                            break;
                    }

                    // The old texture is deleted first because File.Move throws when the target
                    // exists. The converter output is expected beside temp.bmp with a .dds
                    // extension. The path is lowercased before the extension is swapped, which
                    // still matches on the case-insensitive Windows file system.
                    File.Delete(textureFileFullpath);
                    File.Move(newTextureFile.ToLower().Replace(".bmp", ".dds"), textureFileFullpath);
                    File.Delete(newTextureFile);
                }
            }
        }

        /// <summary>
        /// Restores the original alpha under a mask. The texture is decoded once with the base
        /// alpha value stored for this file and once plainly. Exact-magenta pixels of the overlay
        /// take the plain decode, and the result is rewritten as DXT5 without mip maps. Exceptions
        /// from the folder lookup or the file matching are not caught and end the method.
        /// </summary>
        private void OCI_RepaintAlphaModification(SimObject simObject, ModelDBEntry modelDBEntry, Fltsim fltsim)
        {
            GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("\t\t\tAlpha Conversion");
            string[] alphaFiles = Directory.GetFiles(Path.Combine(simObject.Directory, "oci.alpha", modelDBEntry.Identifyer));
            foreach (string alphaAddonFile in alphaFiles)
            {
                // The match ignores case and is anchored at a backslash, so an entry
                // "...\Body_T.bmp" matches the overlay "body_t.bmp". Single throws if no entry or
                // several entries end with that name.
                string alphaConversionFile = modelDBEntry.AlphaConversionFiles.Where(n => n.ToLower().EndsWith("\\" + new FileInfo(alphaAddonFile).Name.ToLower())).Single();
                // AlphaConversionFiles and AlphaConversionFilesBaseAlphaValue are parallel lists:
                // the alpha value at the same index belongs to this file.
                int pos = modelDBEntry.AlphaConversionFiles.IndexOf(alphaConversionFile);
                int alphaValue = modelDBEntry.AlphaConversionFilesBaseAlphaValue[pos];

                Bitmap alphaAddon = new Bitmap(alphaAddonFile);
                string textureFile = new FileInfo(alphaAddonFile).Name.Split('.')[0];
                // The texture name comes from the overlay name up to its first dot, as in the
                // dynamic-light conversion.
                string textureFileP3D = Path.Combine(simObject.Directory, "texture." + fltsim.Texture, textureFile + ".dds");
                if (File.Exists(textureFileP3D))
                {
                    DDSImage textureDDSImage = new DDSImage(textureFileP3D, alphaValue);
                    if (alphaAddon.Height != textureDDSImage.BitmapImage.Height || alphaAddon.Width != textureDDSImage.BitmapImage.Width)
                    {
                        GaltaRa.Textures.Converter.TextureConverter.ReziseDDS(textureFileP3D, alphaAddon.Width, alphaAddon.Height);
                        textureDDSImage = new DDSImage(textureFileP3D, alphaValue);
                    }

                    // origImage is a second decode of the texture bytes without a base alpha value,
                    // taken after any resize. Magenta mask pixels are restored from it, so they
                    // keep the file's own alpha while all other pixels keep the alpha-adjusted
                    // decode.
                    Bitmap origImage = new DDSImage(File.ReadAllBytes(textureFileP3D)).BitmapImage;
                    // This is the alpha-adjusted decode. It is edited in place and becomes the
                    // written result.
                    Bitmap textureImage = textureDDSImage.BitmapImage;
                    for (int i = 0; i < alphaAddon.Height; i++)
                    {
                        for (int j = 0; j < alphaAddon.Width; j++)
                        {
                            Color p = alphaAddon.GetPixel(j, i);
                            // This is the reverse of the dynamic-light test: here only
                            // exact-magenta overlay pixels act, and all others leave the texture
                            // untouched.
                            if (p.G == 0 && p.R == 255 && p.B == 255)
                            {
                                Color pr = origImage.GetPixel(j, i);
                                textureImage.SetPixel(j, i, pr);
                            }
                        }
                    }
                    // The intermediate is saved as TIFF beside the texture and converted to DXT5
                    // without mip maps. The old DDS is then deleted so the converted file can be
                    // moved onto its name.
                    string newTexturFileP3D_TIFF = Path.Combine(new FileInfo(textureFileP3D).DirectoryName, "temp.tiff");
                    textureImage.Save(newTexturFileP3D_TIFF, ImageFormat.Tiff);
                    GaltaRa.Textures.Converter.TextureConverter.ConvertImageToDDS_DXT5_NoMIPs(newTexturFileP3D_TIFF);
                    GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("\t\t\t\tRemove old: " + textureFileP3D);
                    File.Delete(textureFileP3D);
                    File.Move(newTexturFileP3D_TIFF.ToLower().Replace(".tiff", ".dds"), textureFileP3D);
                    File.Delete(newTexturFileP3D_TIFF);
                }
            }
        }

        /// <summary>
        /// Builds a lightmap from a texture's visible area. An overlay "body_L.bmp" selects the
        /// texture "body_T.dds" and is written out as "body_L.dds" in the same folder. Replace
        /// changes every "_L" in the name, not only a suffix.
        /// </summary>
        private void OCI_LMBasedOnAlpha(SimObject simObject, ModelDBEntry modelDBEntry, Fltsim fltsim)
        {
            string[] lightmaps = Directory.GetFiles(Path.Combine(simObject.Directory, "oci.lmfromalpha", modelDBEntry.Identifyer));
            foreach (string lm in lightmaps)
            {
                string textureFile = new FileInfo(lm).Name.Split('.')[0];
                Bitmap lm_bmp = new Bitmap(lm);
                string textureFileFullpath = Path.Combine(simObject.Directory, "texture." + fltsim.Texture, textureFile.Replace("_L", "_T") + ".dds");
                // The output starts as a fresh bitmap of the overlay's size. Pixels not set by the
                // loop keep their initial value.
                Bitmap new_lm_bmp = new Bitmap(lm_bmp.Width, lm_bmp.Height);
                if (File.Exists(textureFileFullpath))
                {
                    // The same -1 argument is used again after a resize, so both decodes are made
                    // the same way.
                    DDSImage ddsImage = new DDSImage(textureFileFullpath, -1);

                    if (lm_bmp.Height != ddsImage.BitmapImage.Height || lm_bmp.Width != ddsImage.BitmapImage.Width)
                    {
                        GaltaRa.Textures.Converter.TextureConverter.ReziseDDS(textureFileFullpath, lm_bmp.Width, lm_bmp.Height);
                        ddsImage = new DDSImage(textureFileFullpath, -1);
                    }
                    Bitmap textureFileImage = ddsImage.BitmapImage;
                    for (int i = 0; i < lm_bmp.Height; i++)
                    {
                        for (int j = 0; j < lm_bmp.Width; j++)
                        {
                            Color lm_b = lm_bmp.GetPixel(j, i);
                            // A lightmap pixel is taken from the texture only where the overlay is
                            // exact magenta and the texture pixel's alpha is not zero. This leaves
                            // fully transparent texture areas and all non-magenta overlay areas
                            // unset.
                            if (lm_b.G == 0 && lm_b.R == 255 && lm_b.B == 255)
                            {
                                Color lm_n_b = textureFileImage.GetPixel(j, i);
                                if (lm_n_b.A != 0)
                                {
                                    new_lm_bmp.SetPixel(j, i, lm_n_b);
                                }
                            }
                        }
                    }

                    string newTextureFile = Path.Combine(new FileInfo(textureFileFullpath).DirectoryName, "temp.bmp");
                    new_lm_bmp.Save(newTextureFile, ImageFormat.Bmp);
                    // The false flag is passed whatever the game engine, unlike the dynamic-light
                    // conversion, which picks it per engine.
                    GaltaRa.Textures.Converter.TextureConverter.ConvertToDDS_DXT1_MIPs(newTextureFile, false);

                    // An existing lightmap DDS with the overlay's name is removed first because
                    // File.Move throws when the target already exists.
                    if (File.Exists(Path.Combine(new FileInfo(textureFileFullpath).DirectoryName, textureFile + ".dds"))) { File.Delete(Path.Combine(new FileInfo(textureFileFullpath).DirectoryName, textureFile + ".dds")); }
                    File.Move(newTextureFile.ToLower().Replace(".bmp", ".dds"), Path.Combine(new FileInfo(textureFileFullpath).DirectoryName, textureFile + ".dds"));
                    File.Delete(newTextureFile);
                }
            }
        }

        /// <summary>
        /// Makes the add-on Fltsim match its aircraft data set and calls updateFltsim only if some
        /// value changed. The title is the resource prefix plus the data set title, with " (TEMP)"
        /// appended for temporary sets. The empty catch means any failure ends the method quietly:
        /// no matching Fltsim, several matches, or a failed host lookup. A failure before
        /// updateFltsim leaves nothing saved.
        /// </summary>
        private void OCI_UpdateFltsimEntries(GaltaRa.Common.Flightplans.Configuration.AircraftDataSet ads)
        {
            try
            {
                string fltsimTitle = AIManager.Properties.Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX +ads.Title;
                if (ads.IsTemp)
                {
                    fltsimTitle +=  " (TEMP)";
                }
                GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("Update Fltsim for ADS: " + fltsimTitle);

                Fltsim fltsim = Fltsims.Where(n => n.Title.Equals(fltsimTitle)).Single();
                bool change = false;
                if (fltsim.ParkingCode != ads.AircraftSet.FlightplanConfiguration.ICAO)
                {
                    fltsim.ParkingCode = ads.AircraftSet.FlightplanConfiguration.ICAO;
                    change = true;
                }
                if (fltsim.Callsign != ads.AircraftSet.FlightplanConfiguration.ATC_Airline)
                {
                    fltsim.Callsign = ads.AircraftSet.FlightplanConfiguration.ATC_Airline;
                    change = true;
                }
                // The description is filled only when empty, so an existing one is never
                // overwritten.
                if (fltsim.Description == "")
                {
                    fltsim.Description = ads.Modelidentifyer;
                    change = true;
                }
                if(fltsim.UICreatedBy != "Provided by: " + hostDB.findHostForURL(ads.URL).Name + " Filename: " + ads.Filename)
                {
                    fltsim.UICreatedBy = "Provided by: " + hostDB.findHostForURL(ads.URL).Name + " Filename: " + ads.Filename;
                    change = true;
                }

                foreach (FltsimEntry fltsimEntry in ads.AircraftSet.Fltsims)
                {
                    FltsimEntry findFlt = null;
                    // Single throws for zero or several entries with this key. The catch leaves
                    // findFlt null, so the entry is added. Existing values are compared through
                    // ToString.
                    try
                    {
                        findFlt = fltsim.Keys.Where(n => n.Key.Equals(fltsimEntry.Key)).Single();
                    }
                    catch { }
                    if (findFlt == null || findFlt.Value.ToString() != fltsimEntry.Value.ToString())
                    {
                        fltsim.addFltsimEntry(fltsimEntry);
                        change = true;
                    }
                }
                // Prepar3D sets must list RAMP among their parking types. It is added once, since
                // Contains guards against duplicates.
                if (FSGameEngine == FSGameEngine.Prepar3D && !fltsim.ParkingType.Contains("RAMP"))
                {
                    fltsim.ParkingType.Add("RAMP");
                    change = true;
                }

                if (change)
                {
                    updateFltsim(fltsim);
                }

                // For FSX the callsign is checked in upper case every time, even when nothing
                // changed above.
                if (FSGameEngine == FSGameEngine.FSX)
                {
                    OCI_VerifyAirlineCallsign(fltsim.Callsign.ToUpper());
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Walks every airport in the schedule. Airports without exactly one online entry, or
        /// without a data set for the selected simulator, are skipped. Otherwise the local airport
        /// is found, or created when missing. The number of scenery BGLs then decides the action:
        /// with none it installs. With one default BGL it installs. With one add-on BGL or with
        /// several, it updates when the OCI database holds another version. It installs when an
        /// airport XML source URL exists and no OCI entry exists. In all other cases it skips.
        /// </summary>
        private void OCI_CheckAirports(Flightplan_Setup flightplan, bool skipManualDownload)
        {
            GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("Check Airports");
            foreach (Airport airport in flightplan.Schedule.Airports)
            {
                currentOCIFlightplan.OCIStatusText = "Check Airport: " + airport.ID;
                // Invoke runs synchronously at Background priority, so this empty delegate returns
                // only after the dispatcher has handled higher-priority work such as rendering.
                // That lets the status text appear while this loop keeps the thread busy.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
                InstallableAirport ia = null;
                try
                {
                    // A missing or duplicate online ID, or a null DBEntry inside the lambda,
                    // throws. The catch leaves ia null and the airport is skipped.
                    ia = OnlineAirports.Where(n => n.ID == airport.DBEntry.ID).Single();
                }
                catch { }
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
                if (ia != null)
                {
                    GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("\tFound online Airport: " + airport.ID);
                    GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("\tRead file: " + ia.URL);
                    ia.ReadFile();
                    
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
                    AirportDataSet ads = ia.AirportSet.GetAirportDataSetForFS(FS_Selected, "default");
                    if (ads != null)
                    {
                        Airport_FlightSimulator apt = null;
                        try
                        {
                            // A local airport matches by database ID or by ICAO. If none matches,
                            // or if more than one does, apt stays null and the else branch further
                            // down creates a new airport.
                            apt = Airports.Where(n => (n.DBEntry != null && n.DBEntry.ID == airport.DBEntry.ID) || n.ICAO == airport.ID).Single();
                        }
                        catch { }
                        if(apt != null)
                        {
                            InstalledAirportDatabaseEntry installedAirportDatabaseEntry = null;
                            if (apt.AirportBGLs.Count == 0)
                            {
                                GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("\t\to BGL Airport found");
                                OCI_InstallAirport(ads, apt, skipManualDownload);
                            }
                            else if (apt.AirportBGLs.Count == 1)
                            {
                                if (apt.AirportBGLs.First().IsAddon)
                                {
                                    try
                                    {
                                        installedAirportDatabaseEntry = installedAirportDatabase_OCI.Entries.Where(n => n.ID == apt.DBEntry.ID).Single();
                                    }
                                    catch { }
                                    // An OCI entry with a different version counts as an update.
                                    // The old files and entry are removed before the reinstall.
                                    if (installedAirportDatabaseEntry != null && installedAirportDatabaseEntry.Version != ads.Version)
                                    {
                                        GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("\t\tUpdate Airport");
                                        OCI_RemoveAirport(installedAirportDatabaseEntry);
                                        OCI_InstallAirport(ads, apt, skipManualDownload);
                                    }
                                    else if (ads.AIGTC_AirportXML_SourceURL != null && ads.AIGTC_AirportXML_SourceURL != "")
                                    {
                                        // The lookup is repeated on an unchanged collection. At
                                        // this point the entry is either missing or has the same
                                        // version, so in practice this installs only when the
                                        // airport has no OCI entry yet.
                                        try
                                        {
                                            installedAirportDatabaseEntry = installedAirportDatabase_OCI.Entries.Where(n => n.ID == apt.DBEntry.ID).Single();
                                        }
                                        catch { }
                                        if (installedAirportDatabaseEntry == null || installedAirportDatabaseEntry.Version != ads.Version)
                                        {
                                            if (installedAirportDatabaseEntry != null)
                                            {
                                                OCI_RemoveAirport(installedAirportDatabaseEntry);
                                            }
                                            OCI_InstallAirport(ads, apt, skipManualDownload);
                                        }
                                    }
                                    else
                                    {
                                        // The add-on scenery is left alone. The continue moves to
                                        // the next schedule airport, which is also where the loop
                                        // would go anyway.
                                        GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("\t\tOne non default Airport found, skiped installtion");
                                        continue;
                                    }
                                }
                                else
                                {
                                    // A single default BGL does not stop the install.
                                    GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("\t\tOnly default Airport found");
                                    OCI_InstallAirport(ads, apt, skipManualDownload);
                                }
                            }
                            else
                            {
                                // With several BGLs the same version and source-URL rules apply as
                                // for a single add-on BGL. The only difference is that the skip
                                // case logs without continue.
                                try
                                {
                                    installedAirportDatabaseEntry = installedAirportDatabase_OCI.Entries.Where(n => n.ID == apt.DBEntry.ID).Single();
                                }
                                catch { }
                                if (installedAirportDatabaseEntry != null && installedAirportDatabaseEntry.Version != ads.Version)
                                {
                                    GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("\t\tUpdate Airport");
                                    OCI_RemoveAirport(installedAirportDatabaseEntry);
                                    OCI_InstallAirport(ads, apt, skipManualDownload);
                                }
                                else if (ads.AIGTC_AirportXML_SourceURL != null && ads.AIGTC_AirportXML_SourceURL != "")
                                {
                                    try
                                    {
                                        installedAirportDatabaseEntry = installedAirportDatabase_OCI.Entries.Where(n => n.ID == apt.DBEntry.ID).Single();
                                    }
                                    catch { }
                                    if (installedAirportDatabaseEntry == null || installedAirportDatabaseEntry.Version != ads.Version)
                                    {
                                        if (installedAirportDatabaseEntry != null)
                                        {
                                            OCI_RemoveAirport(installedAirportDatabaseEntry);
                                        }
                                        OCI_InstallAirport(ads, apt, skipManualDownload);
                                    }
                                }
                                else
                                {
                                    GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("\t\tAddon Airport found, skiped installtion");
                                }
                            }
                        }
                        else
                        {
                            // The new airport is created with the data set's airport ID and an
                            // empty second argument. It is added to Airports so that later lookups
                            // in this run find it.
                            apt = new Airport_FlightSimulator(ads.AirportSet.AirportID, "");
                            Airports.Add(apt);
                            GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("\t\tNo BGL Airport found");
                            OCI_InstallAirport(ads, apt, skipManualDownload);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes an OCI-installed airport's BGL files from the add-on scenery location and its
        /// AIGTC file from the AIGTC directory, then drops and saves its database entry. The stored
        /// names are joined to those directories. Each delete's exception is swallowed, so the
        /// entry is removed even when a file could not be deleted.
        /// </summary>
        private void OCI_RemoveAirport(InstalledAirportDatabaseEntry installedAirportDatabaseEntry)
        {
            GaltaRa.AIManager.Classes.Util.AIManagerLogger.logStackTrace("Remove Airport");

            string sceneryLocation = this.aigaim_addon_airports_sceneryLocation;
            string _aigtcDirectory = this.aigaim_addon_aigtc_airports_directory;

            foreach (string bglFile in installedAirportDatabaseEntry.BGL_Files)
            {
                try
                {
                    File.Delete(Path.Combine(sceneryLocation, bglFile));
                }
                catch { }
            }
            try
            {
                File.Delete(Path.Combine(_aigtcDirectory, installedAirportDatabaseEntry.AIGTC_File));
            }
            catch { }

            // The entry is removed and the database saved right away. A following install in
            // OCI_CheckAirports therefore starts from a database without the old record.
            installedAirportDatabase_OCI.Entries.Remove(installedAirportDatabaseEntry);
            installedAirportDatabase_OCI.Save();
        }
    }
}
