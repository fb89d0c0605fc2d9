/*
 * Reads per-card module INI files into a CIO and keeps the auto-configuration file of up to eight
 * slot sections in configArr, the in-memory copy that all the slot methods share.
 * LoadAutoConfigCmd replaces that copy from disk. AddSlotAutoConfigCmd reloads it when the file
 * exists and then replaces one slot. SaveSlotAutoConfigCmd rewrites the file from it, so changing
 * one slot while keeping the rest takes Add followed by Save.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace LANNOTRA
{
    //====================================================================
    //  Name: Document
    //  Function: module INI files (beside LANNOTRA.dll, one per card ID)
    //            and the auto-configuration file of the backplane slots
    //  Auto-configuration file, one section a slot:
    //      [Slot3]
    //      ID=87089
    //      Cmd=2501400A0021F     (one line a command, in order)
    //      Name=ID               (one line a description name)
    //      Descr=87089           (one line a description)
    //====================================================================
    public static class Document
    {
        /// <summary>
        /// Indexed by slot, 0 to 7; a null entry or an empty ID marks an empty slot.
        /// </summary>
        public static AutoConfigStruct[] configArr = new AutoConfigStruct[8];

        public static void Init()
        {
            configArr = new AutoConfigStruct[8];
        }

        // the auto-configuration file is named with or without ".ini"
        private static string ConfigPath(string file)
        {
            // Case is ignored, so "auto" becomes "auto.ini" while "auto.INI" is kept, and load and
            // save reach the same file.
            return file.EndsWith(".ini", StringComparison.OrdinalIgnoreCase) ? file : file + ".ini";
        }

        //====================================================================
        //  Name: LoadModuleINI()
        //  Function: fill io.module from the INI file of the card ID
        //  Return: false when there is no INI file for that ID
        //====================================================================
        public static bool LoadModuleINI(string id, ref CIO io)
        {
            // The file is looked up beside the assembly holding this code, not in the working
            // folder, so card ID 87089 reads 87089.ini there.
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), id + ".ini");
            if (!File.Exists(path))
            {
                return false;
            }
            try
            {
                // Keys and values are trimmed and keys are matched case-sensitively; lines without
                // '=' and unknown keys are skipped, and a repeated key keeps its last value.
                foreach (string line in File.ReadAllLines(path))
                {
                    int pos = line.IndexOf('=');
                    if (pos < 0)
                    {
                        continue;
                    }
                    string value = line.Substring(pos + 1).Trim();
                    switch (line.Substring(0, pos).Trim())
                    {
                        case "Description": io.module.ioDescr = value; break;
                        // A count that is not a whole number in the short range throws into the
                        // catch below, and the fields read before it stay set.
                        case "DI": io.module.diCh = Convert.ToInt16(value); break;
                        case "DO": io.module.doCh = Convert.ToInt16(value); break;
                        case "AI": io.module.aiCh = Convert.ToInt16(value); break;
                        case "AO": io.module.aoCh = Convert.ToInt16(value); break;
                        case "CF": io.module.cfCh = Convert.ToInt16(value); break;
                        case "PWM": io.module.pwmCh = Convert.ToInt16(value); break;
                        case "DLL": io.module.moduleDLL = value; break;
                        case "NameSpace": io.module.moduleNameSpace = value; break;
                        case "Class": io.module.moduleClass = value; break;
                    }
                }
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Load module INI " + path);
                return false;
            }
            return true;
        }

        //====================================================================
        //  Name: AddSlotAutoConfigCmd()
        //  Function: set one slot's commands and descriptions, keeping the
        //            other slots already in the file
        //====================================================================
        public static void AddSlotAutoConfigCmd(string file, int slot, string id, ArrayList cmds, ArrayList names, ArrayList descrs)
        {
            // Reloading replaces configArr with the file's slots, so unsaved slots added earlier
            // in memory are dropped when the file exists; with no file the current array is kept.
            if (File.Exists(ConfigPath(file)))
            {
                LoadAutoConfigCmd(file);
            }
            AutoConfigStruct config = new AutoConfigStruct();
            config.ID = id;
            config.ConfigCmd.AddRange(cmds);
            config.ConfigDescrName.AddRange(names);
            config.ConfigDescr.AddRange(descrs);
            // slot must be 0 to 7 or this throws; the slot's entry is replaced whole, and later
            // additions to the caller's lists do not reach it.
            configArr[slot] = config;
        }

        //====================================================================
        //  Name: SaveSlotAutoConfigCmd()
        //  Function: write every slot that holds a card ID
        //  Return: false when the file can not be written
        //====================================================================
        public static bool SaveSlotAutoConfigCmd(string file)
        {
            try
            {
                // The file is truncated and rewritten, so it ends up holding exactly the non-empty
                // slots of configArr.
                using (StreamWriter sw = new StreamWriter(ConfigPath(file), false))
                {
                    for (int slot = 0; slot < configArr.Length; slot++)
                    {
                        AutoConfigStruct config = configArr[slot];
                        if (config == null || config.ID == string.Empty)
                        {
                            continue;
                        }
                        sw.WriteLine("[Slot" + slot.ToString() + "]");
                        sw.WriteLine("ID=" + config.ID);
                        // All Cmd lines come first, then all Name lines, then all Descr lines,
                        // each kind in its list order; after a load, a Name and its Descr pair up
                        // only by position.
                        foreach (object cmd in config.ConfigCmd)
                        {
                            sw.WriteLine("Cmd=" + cmd);
                        }
                        foreach (object name in config.ConfigDescrName)
                        {
                            sw.WriteLine("Name=" + name);
                        }
                        foreach (object descr in config.ConfigDescr)
                        {
                            sw.WriteLine("Descr=" + descr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Save auto configuration " + file);
                return false;
            }
            return true;
        }

        //====================================================================
        //  Name: LoadAutoConfigCmd()
        //  Function: read the slots of the file into configArr
        //  Return: false when the file can not be read
        //====================================================================
        public static bool LoadAutoConfigCmd(string file)
        {
            string[] lines;
            try
            {
                // The file is read before configArr is touched, so an unreadable file leaves the
                // previous slots intact.
                lines = File.ReadAllLines(ConfigPath(file));
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Load auto configuration " + file);
                return false;
            }
            configArr = new AutoConfigStruct[8];
            AutoConfigStruct config = null;
            foreach (string line in lines)
            {
                if (line.StartsWith("[Slot"))
                {
                    config = new AutoConfigStruct();
                    // "[Slot3]" has length 7, so Substring(5, 1) gives "3" and fills configArr[3];
                    // a second section for the same slot replaces the first.
                    configArr[Convert.ToInt32(line.Substring(5, line.Length - 6))] = config;
                    continue;
                }
                int pos = line.IndexOf('=');
                // Lines before the first slot header and lines without '=' are ignored.
                if (config == null || pos < 0)
                {
                    continue;
                }
                // Unlike the module INI, nothing is trimmed here, so "ID = 5" matches no key, and
                // values come back exactly as Save wrote them.
                string value = line.Substring(pos + 1);
                switch (line.Substring(0, pos))
                {
                    case "ID": config.ID = value; break;
                    case "Cmd": config.ConfigCmd.Add(value); break;
                    case "Name": config.ConfigDescrName.Add(value); break;
                    case "Descr": config.ConfigDescr.Add(value); break;
                }
            }
            return true;
        }
    }
}
