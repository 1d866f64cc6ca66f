/*
 * Loads one add-ons.cfg INI file into an observable list of AddOn objects and keeps the two in
 * step. The constructor turns each Package.N section into an AddOn read from that section's
 * add-on.xml, or into a placeholder marked faulty when that fails. addNewAddon and remove change
 * both the collection and the INI sections, then write the file through save.
 */
using GaltaRa.Utilities.Systems;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GaltaRa.Common.Logger;

namespace GaltaRa.Common.Prepar3D.Addons
{
    public class AddonFile
    {
        /// <summary>
        /// An ObservableCollection raises change notifications on add and remove. It holds both
        /// working and faulty entries.
        /// </summary>
        public ObservableCollection<AddOn> Addons { get; } = new ObservableCollection<AddOn>();

        public INI ini { get; private set; }

        public AddonFile(string location)
        {
            
            ini = new GaltaRa.Utilities.Systems.INI(location);
            ini.Open();

            foreach (string s in ini.GetSectionsMatching("Package.\\d+"))
            {
                try
                {
                    // The add-on's own description is read from add-on.xml inside the section's
                    // Path folder, and the AddOn is given this file as its owner.
                    AddOn addon = new AddOn(ini[s, "Path"].ToString() + "\\add-on.xml", this);
                    addon.SectionName = s;
                    Addons.Add(addon);
                }
                catch (Exception e)
                {
                    // When loading fails, the section is still listed as a placeholder with
                    // IsFaulty set, its Path, and its Title as Name (or an empty Name if Title
                    // can't be read), so remove can still find it by path.
                    AddOn addOn = new AddOn();
                    addOn.IsFaulty = true;
                    addOn.Path = ini[s, "Path"].ToString();
                    try
                    {
                        addOn.Name = ini[s, "Title"].ToString();
                    }
                    catch
                    {
                        addOn.Name = "";
                    }

                    addOn.AddonFile = this;
                    addOn.SectionName = s;
                    Addons.Add(addOn);
                    CommonLogger.log("Unable to create Addon for: " + s);
                    CommonLogger.logStackTrace(e.Message);
                    CommonLogger.logStackTrace(e.StackTrace);
                }
            }
        }

        public void addNewAddon(AddOn addOn)
        {
            Addons.Add(addOn);
            addOn.AddonFile = this;
            // The new section takes the lowest free package number, so no entry is overwritten. The
            // change is saved to disk at once.
            int i = 0;
            // For example, with Package.0, Package.1 and Package.3 present, the loop stops at i =
            // 2 and writes Package.2.
            while (ini.HasSection("Package." + i)) { i++; }
            ini["Package." + i, "PATH"] = addOn.Path;
            ini["Package." + i, "TITLE"] = addOn.Name;
            ini["Package." + i, "ACTIVE"] = "true";
            ini["Package." + i, "REQUIRED"] = "false";
            save();
        }

        public void remove(AddOn addOn)
        {
            // The first section whose PATH equals the add-on's Path is the one deleted. Sections
            // whose PATH can't be read are skipped by the empty catch.
            string sectionname = "";

            foreach (string s in ini.SectionNames)
            {
                try
                {
                    if (ini[s, "PATH"].ToString().Equals(addOn.Path))
                    {
                        sectionname = s;
                        break;
                    }
                }
                catch { }
            }
            ini.DeleteSection(sectionname);
            Addons.Remove(addOn);
            // Renumbering keeps section numbers consecutive.
            ini.RenumberSections("package");
            save();
        }

        private void save()
        {
            ini.Save();
        }
    }
}
