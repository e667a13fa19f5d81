using System;
using System.Collections.Generic;
using System.IO;
using MSCLoader;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Does the loader's part: ModSettings, then OnLoad, then each frame the mods' Update and the
    /// scene's frame, and OnSave when the game is saved. A mod whose OnLoad throws is reported
    /// and left out; the others go on.
    /// </summary>
    public class Loader
    {
        readonly List<Mod> running = new List<Mod>();

        public Loader(params Mod[] mods)
        {
            ModLoader.ModsFolder = Path.Combine(AppContext.BaseDirectory, "Mods");
            ModLoader.LoadedMods.AddRange(mods);
        }

        public void Load()
        {
            foreach (Mod mod in ModLoader.LoadedMods)
            {
                mod.ModSettings();
            }
            foreach (Mod mod in ModLoader.LoadedMods)
            {
                try
                {
                    mod.OnLoad();
                    running.Add(mod);
                }
                catch (Exception e)
                {
                    ModConsole.Print($"Mod {mod.ID} failed in OnLoad: {e.GetType().Name}: {e.Message}");
                }
            }
        }

        public void Frame(float deltaTime)
        {
            Host.Frame(deltaTime, () => running.ForEach(mod => mod.Update()));
        }

        public void Save()
        {
            running.ForEach(mod => mod.OnSave());
        }
    }
}
