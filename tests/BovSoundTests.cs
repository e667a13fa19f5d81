/*
 * Tests the BovSound mod, each test in its own new temporary working directory where it writes its
 * own Audio folder before starting the game. A shift is simulated by setting the Satsuma's
 * Drivetrain gear, rpm and differential speed and then running one 0.1-second frame. Results come
 * from the text printed during the load and from the one-shot clips collected by the car's tenth
 * child AudioSource. The constructor empties the mod's static clip list and changes directory, and
 * Dispose restores the directory and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BovSoundTests : IDisposable
    {
        /// <summary>
        /// Kept so that Dispose can restore it, because the current directory is shared by the
        /// whole process.
        /// </summary>
        readonly string home = Directory.GetCurrentDirectory();
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own empty folder.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public BovSoundTests()
        {
            // The loaded clips are kept in a static list, which a new game process starts empty.
            ((List<AudioClip>)typeof(BovSound.BovSound).GetField("audioClips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // From here on, relative paths such as Audio/shift.wav resolve inside the temporary
            // folder.
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(home);
            Directory.Delete(folder, true);
        }

        /// <summary>A 16-bit mono PCM WAV file of a tenth of a second of silence.</summary>
        static void WriteWav(string path)
        {
            Directory.CreateDirectory("Audio");
            using var writer = new BinaryWriter(File.Create(path));
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts everything after this field: 4 bytes of WAVE, 24 of the fmt
            // chunk, and 8 plus 1600 of the data chunk, which adds up to 36 + 1600.
            writer.Write(36 + 1600);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            // 8000 samples a second at 2 bytes each give the byte rate of 16000 and the block
            // alignment of 2, and the 1600 data bytes are 800 samples, a tenth of a second.
            writer.Write(8000);
            writer.Write(16000);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(1600);
            writer.Write(new byte[1600]);
        }

        /// <summary>
        /// The Loader goes through a local variable because a lambda cannot capture an out
        /// parameter.
        /// </summary>
        static string Load(out Loader loader)
        {
            Loader started = null;
            string printed = Game.Printed(() => started = Game.Start(new BovSound.BovSound()));
            loader = started;
            return printed;
        }

        static void Shift(Loader loader, int gear, float rpm = 4000f, float speed = 40f)
        {
            Drivetrain drivetrain = GameObject.Find("SATSUMA(557kg, 248)").GetComponent<Drivetrain>();
            (drivetrain.gear, drivetrain.rpm, drivetrain.differentialSpeed) = (gear, rpm, speed);
            // One frame lets the mod see the new gear and readings.
            loader.Frame(0.1f);
        }

        /// <summary>
        /// Looked up again on each read, and holds each one-shot clip with its volume scale.
        /// </summary>
        static List<(AudioClip clip, float volumeScale)> Played => GameObject.Find("SATSUMA(557kg, 248)").transform.GetChild(9).GetComponent<AudioSource>().oneShots;

        [Fact]
        public void LoadsEveryFileWhoseExtensionHoldsWav()
        {
            WriteWav("Audio/shift.wav");
            WriteWav("Audio/other.wave");
            // The .txt file must be skipped while both the .wav and the .wave file load, which
            // gives exactly two load messages.
            File.WriteAllText("Audio/readme.txt", "");
            string printed = Load(out _);
            Assert.Equal(2, Regex.Matches(printed, "BovSound: Sound loaded.").Count);
            Assert.DoesNotContain("Disabling", printed);
        }

        [Fact]
        public void AnUpshiftAboveTheThresholdsPlaysTheFirstClipOnce()
        {
            WriteWav("Audio/shift.wav");
            Load(out Loader loader);
            Shift(loader, 1);
            // The first shift sets gear 1, the move to 2 at 4000 rpm and speed 40 is the upshift,
            // and staying in gear 2 must not play the clip again.
            Shift(loader, 2);
            Shift(loader, 2);
            (AudioClip clip, float volumeScale) = Assert.Single(Played);
            Assert.Equal(("shift", 0.1f), (clip.name, volumeScale));
        }

        [Theory]
        [InlineData(null, "Could not find Audio folder.")]
        [InlineData("", "Detected no audio files. Disabling...")]
        [InlineData("bad.wav", "Could'nt load audio. Disabling...")]
        [InlineData("notes.txt", null)]
        public void WithoutALoadedClipAShiftSaysTheFeatureIsDisabled(string file, string loadMessage)
        {
            // null means no Audio folder at all, an empty name leaves the folder empty, and any
            // other name writes a text file that is not a sound.
            if (file != null)
            {
                Directory.CreateDirectory("Audio");
            }
            if (!string.IsNullOrEmpty(file))
            {
                File.WriteAllText("Audio/" + file, "not a sound");
            }
            string printed = Load(out Loader loader);
            Assert.DoesNotContain("Sound loaded.", printed);
            // notes.txt is not loaded, and no load message is checked for it.
            if (loadMessage != null)
            {
                Assert.Contains("BovSound: " + loadMessage, printed);
            }
            Assert.Contains("BovSound: Feature disabled. Check installation..", Game.Printed(() => Shift(loader, 2)));
            Assert.Empty(Played);
        }

        [Fact]
        public void OnlyAnUpshiftIntoSecondOrHigherAboveBothThresholdsPlays()
        {
            WriteWav("Audio/shift.wav");
            Load(out Loader loader);
            // Each of the next four shifts fails one condition: gear 1 is below second, 3500 rpm
            // is below the rpm threshold, 30.4 is below the speed threshold, and 3 to 2 is a
            // downshift. So the thresholds lie above 3500 and 30.4, and 4000 and 40 pass.
            Shift(loader, 1, 9000f);
            Shift(loader, 2, 3500f);
            Shift(loader, 3, 4000f, 30.4f);
            Shift(loader, 2);
            Assert.Empty(Played);
            // A downshift is tracked, so the next upshift plays again.
            Shift(loader, 3);
            Assert.Single(Played);
        }
    }
}
