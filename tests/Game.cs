using System;
using System.IO;
using Example;
using MSCLoader;
using Xunit;

// The scene and the mods' settings are static, as in the game: one session at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts a session as the example does: its world, then the mod through its loader. prepare
    /// runs between the two, where a test hands the stand-in's bundle its prefabs.
    /// </summary>
    static class Game
    {
        public static Loader Start(Mod mod, Action prepare = null)
        {
            World.Build();
            var loader = new Loader(mod);
            prepare?.Invoke();
            loader.Load();
            return loader;
        }

        public static void Frames(this Loader loader, int count)
        {
            for (int i = 0; i < count; i++)
            {
                loader.Frame(0.1f);
            }
        }

        /// <summary>What the action prints to the console.</summary>
        public static string Printed(Action action)
        {
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }
    }
}
