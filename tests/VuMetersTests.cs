/*
 * Drives the VuMeters mod through whole sessions and checks what it adds at load, buying, mounting
 * and removing meters, the lit LEDs, saving and its settings. Each test calls Start, which
 * rebuilds the world, gives the asset bundle meter and mount-point prefabs and loads the mod.
 * Hold, Mount and the loader's frames then move time forward one frame at a time. The lookup
 * properties search the scene on each use because every Start builds a new one. The mod's settings
 * are static, so a test that changes one sets it back.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using HutongGames.PlayMaker;
using ModsShop;
using MSCLoader;
using UnityEngine;
using vuMeters;
using Xunit;

namespace Tests
{
    public class VuMetersTests
    {
        /// <summary>
        /// The names the bought meters carry in the scene; GameObject.Find returns one object, so a
        /// test that buys two of a kind works with one of them.
        /// </summary>
        const string Mono = "LED VU Meterperkele", Stereo = "LED VU Meter (Stereo)perkele";
        Loader loader;

        /// <summary>A session; the loader calls OnNewGame before OnLoad when a new game starts.</summary>
        VuMeters Start(bool newGame = true, bool shop = true)
        {
            var mod = new VuMeters();
            // prepare runs after the world is built and before Load, so OnNewGame, the removed
            // shop and the prefabs are all in place when the mod loads.
            loader = Game.Start(mod, () =>
            {
                if (newGame)
                {
                    mod.OnNewGame();
                }
                if (!shop)
                {
                    // With no shop object there is nothing to list products in; the last test
                    // expects a stereo meter lying at a fixed spot in that case.
                    UnityEngine.Object.Destroy(GameObject.Find("Shop for mods"));
                }
                // Stereo meters get 16 LEDs, eight for each channel, and mono meters get eight.
                AssetBundle.Give("VUstereo.prefab", Meter("VUstereo", 16));
                AssetBundle.Give("VUmono.prefab", Meter("VUmono", 8));
                var point = new GameObject("VU_trig");
                // The mount point is a trigger collider, so a meter can overlap it without a
                // collision pushing them apart.
                point.AddComponent<BoxCollider>().isTrigger = true;
                AssetBundle.Give("VU_trig.prefab", point);
            });
            return mod;
        }

        /// <summary>A meter with its collider, a little larger than a mount point's, and its face with the LEDs.</summary>
        static GameObject Meter(string name, int leds)
        {
            var meter = new GameObject(name);
            meter.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            meter.AddComponent<BoxCollider>();
            // The face must be the meter's first child: VuMeter.Start and Leds both read the LEDs
            // from child 0.
            GameObject face = World.Child(meter, "face");
            face.AddComponent<MeshRenderer>().material = new Material();
            for (int i = 0; i < leds; i++)
            {
                World.Child(face, "led").AddComponent<MeshRenderer>();
            }
            return meter;
        }

        static ShopItem Shop => GameObject.Find("Shop for mods").GetComponent<ShopItem>();
        static Transform Boombox => GameObject.Find("radio(itemx)/VU_trig(Clone)").transform;
        static Transform Satsuma => GameObject.Find("SATSUMA(557kg, 248)/Electricity/VU_trig(Clone)").transform;
        static FsmBool Assemble => PlayMakerGlobals.Instance.Variables.FindFsmBool("GUIassemble");
        static AudioSource Radio => GameObject.Find("RadioChannels").transform.GetChild(0).GetComponent<AudioSource>();
        /// <summary>
        /// One character per LED in child order, "1" for an enabled renderer and "0" for a disabled
        /// one; on a stereo meter the first eight are the left channel.
        /// </summary>
        static string Leds(GameObject meter) => string.Concat(meter.transform.GetChild(0).Cast<Transform>().Select(led => led.GetComponent<Renderer>().enabled ? "1" : "0"));

        void Hold(GameObject meter, Vector3 position)
        {
            // Being under PLAYER is what makes a meter count as held: a meter only moved onto a
            // point shows no assemble hint.
            meter.transform.SetParent(GameObject.Find("PLAYER").transform);
            meter.transform.position = position;
            loader.Frames(1);
        }

        void Mount(GameObject meter, Transform point)
        {
            Hold(meter, point.position);
            // The click is read on the next frame, which moves the meter from PLAYER onto the
            // point's origin.
            Input.Press(KeyCode.Mouse0);
            loader.Frames(1);
        }

        [Fact]
        public void LoadPutsTheLevelReadersAndMountPointsAndListsTheProducts()
        {
            Start();
            Assert.All(GameObject.Find("RadioChannels").transform.Cast<Transform>(), channel => Assert.NotNull(channel.GetComponent<SoundDbValue>()));
            Assert.NotNull(GameObject.Find("Electricity/SpeakerDash/CDPlayer").GetComponent<SoundDbValue>());
            string[] speakers = { "radio(itemx)/Speaker", "SATSUMA(557kg, 248)/Electricity", "FERNDALE(1630kg)/RadioPivot/Speaker", "GIFU(750/450psi)/RadioPivot/Speaker", "HAYOSIKO(1500kg, 250)/RadioPivot/Speaker", "KEKMET(350-400psi)/RadioPivot/Speaker" };
            // The watchers must come in the order of these six speakers. The Satsuma's watcher
            // sits on Electricity itself, so a player below it, such as SpeakerDash/CDPlayer, also
            // feeds its level.
            Assert.Equal(speakers.Select(speaker => GameObject.Find(speaker).GetComponent<SpeakerWatcher>()), GameObject.Find("RadioChannels").GetComponent<RadioFollower>().speakerWatchers);
            Assert.Equal(new[] { ("LED VU meter", 250f), ("LED VU meter (stereo)", 500f) }, Shop.Products.Select(product => (product.productName, product.productPrice)));
            // Ten mount points across the six roots; every WhereAttached value except the first
            // appears among them.
            WhereAttached[] points = new[] { "radio(itemx)", "SATSUMA(557kg, 248)", "FERNDALE(1630kg)", "GIFU(750/450psi)", "HAYOSIKO(1500kg, 250)", "KEKMET(350-400psi)" }
                .SelectMany(root => GameObject.Find(root).GetComponentsInChildren<VUTrigger>()).Select(point => point.where).ToArray();
            Assert.Equal(Enum.GetValues<WhereAttached>().Skip(1), points.Distinct().OrderBy(where => where));
            Assert.Equal(10, points.Length);
        }

        [Fact]
        public void BuyingSpawnsTheMetersOnTheDeskForTheSave()
        {
            VuMeters mod = Start();
            Shop.Buy("LED VU meter", 2);
            Shop.Buy("LED VU meter (stereo)", 1);
            GameObject mono = GameObject.Find(Mono), stereo = GameObject.Find(Stereo);
            // A bought mono meter is tagged PART and placed at the desk spawn point.
            Assert.Equal((VUtype.VULedMono, "PART", TeimoSpawnLocation.desk.ToString()), (mono.GetComponent<VuMeter>().VUtype, mono.tag, mono.transform.position.ToString()));
            // The stereo meter is told apart by the texture on its face.
            Assert.Equal((VUtype.VULedStereo, "vuStereo"), (stereo.GetComponent<VuMeter>().VUtype, stereo.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture.name));
            loader.Save();
            // The save holds one entry per bought meter in purchase order: two mono, then the
            // stereo.
            Assert.Equal(new[] { VUtype.VULedMono, VUtype.VULedMono, VUtype.VULedStereo }, SaveLoad.DeserializeSaveFile<VUSave>(mod, "vuMeters.save").saveData.Select(meter => meter.type));
        }

        [Fact]
        public void AHeldMeterMountsWithAClickAndComesOffAgain()
        {
            Start();
            Shop.Buy("LED VU meter (stereo)", 1);
            GameObject meter = GameObject.Find(Stereo);
            Hold(meter, Boombox.position);
            // Holding a meter over a free point turns on the GUIassemble hint.
            Assert.True(Assemble.Value);
            Input.Press(KeyCode.Mouse0);
            loader.Frames(1);
            Assert.Equal((Boombox, WhereAttached.boombox, false), (meter.transform.parent, meter.GetComponent<VuMeter>().trigger.where, Assemble.Value));
            Assert.Equal(Vector3.zero.ToString(), meter.transform.localPosition.ToString());
            // GUIinteraction is set so the test can see it cleared when the meter comes off.
            PlayMakerGlobals.Instance.Variables.FindFsmString("GUIinteraction").Value = "Assemble";
            // Holding puts the meter back under PLAYER, 3 units above the point; VuMeter.Update
            // then sees that its parent is not its trigger and detaches it.
            Hold(meter, Boombox.position + new Vector3(0f, 3f, 0f));
            Assert.Null(meter.GetComponent<VuMeter>().trigger);
            Assert.Equal((false, ""), (Assemble.Value, PlayMakerGlobals.Instance.Variables.FindFsmString("GUIinteraction").Value));
        }

        [Fact]
        public void AMountPointTakesOnlyAHeldMeterAndOnlyOne()
        {
            Start();
            Shop.Buy("LED VU meter", 1);
            Shop.Buy("LED VU meter (stereo)", 1);
            GameObject mono = GameObject.Find(Mono), stereo = GameObject.Find(Stereo);
            // Placed on the point without being held, the meter shows no hint.
            mono.transform.position = Boombox.position;
            loader.Frames(1);
            Assert.False(Assemble.Value);
            Mount(mono, Boombox);
            // With the mono meter on the boombox point, holding the stereo there shows no hint,
            // and a click leaves it with the player, so the point keeps one child.
            Hold(stereo, Boombox.position);
            Assert.False(Assemble.Value);
            Input.Press(KeyCode.Mouse0);
            loader.Frames(1);
            Assert.Equal(("PLAYER", 1), (stereo.transform.parent.name, Boombox.childCount));
        }

        [Fact]
        public void AMountedStereoMeterShowsTheLeftAndRightLevelsAtItsSpeaker()
        {
            Start();
            // One second of 8 kHz stereo; SetData takes interleaved samples, so even indices are
            // the left channel at amplitude 0.5 and odd ones the right at 0.05, both a 440 Hz sine
            // indexed by frame i / 2.
            AudioClip clip = AudioClip.Create("stereo", 8000, 2, 8000, false);
            clip.SetData(Enumerable.Range(0, 16000).Select(i => (i % 2 == 0 ? 0.5f : 0.05f) * Mathf.Sin(2f * 3.14159f * 440f * (i / 2) / 8000f)).ToArray(), 0);
            (Radio.clip, Radio.loop) = (clip, true);
            Radio.Play();
            Shop.Buy("LED VU meter (stereo)", 1);
            GameObject meter = GameObject.Find(Stereo);
            Mount(meter, Satsuma);
            // Two more frames let the level pass from the source through the watcher to the
            // mounted meter.
            loader.Frames(2);
            // A sine's RMS is amplitude / √2: left is 0.354, about −9 dB, and (−9 + 40) / 40 × 8 =
            // 6.2 rounds to 6 LEDs; right is 0.0354, about −29 dB, giving 2.2, which rounds to 2.
            Assert.Equal("11111100" + "11000000", Leds(meter));
        }

        [Fact]
        public void TheModeAndTheVolumeSettingDecideWhichLedsLight()
        {
            Start();
            Shop.Buy("LED VU meter", 1);
            GameObject meter = GameObject.Find(Mono);
            Mount(meter, Satsuma);
            loader.Frames(2);
            // Six of eight lit in mode 0 means the level rounds to 6 steps, so it lies between
            // −12.5 and −7.5 dB.
            Assert.Equal("11111100", Leds(meter));
            // The player looks at the meter within reach and presses the use key.
            Camera.main.transform.position = meter.transform.position - new Vector3(0f, 0f, 1f);
            Camera.main.transform.eulerAngles = Vector3.zero;
            Input.Press(KeyCode.F);
            loader.Frames(2);
            // F switches to mode 1, which lights only the top LED of the six, index 5.
            Assert.Equal("00000100", Leds(meter));
            // Volume 0.1 scales the output by 0.1, 20 dB lower: −32.5 to −27.5 dB rounds to 2
            // steps, so mode 1 lights only index 1.
            Radio.volume = 0.1f;
            loader.Frames(2);
            Assert.Equal("01000000", Leds(meter));
            // With the setting off, SoundDbValue divides the RMS by the volume, undoing the 20 dB,
            // so index 5 lights again. The static setting is set back on after the frames, so the
            // LEDs still show the off state.
            VuMeters.vu_affectVol.ChangeValue(false);
            loader.Frames(2);
            VuMeters.vu_affectVol.ChangeValue(true);
            Assert.Equal("00000100", Leds(meter));
        }

        [Fact]
        public void SavedMetersComeBackInPlaceOfTheFreeOnesUntilANewGame()
        {
            Start();
            Shop.Buy("LED VU meter", 1);
            Shop.Buy("LED VU meter (stereo)", 1);
            GameObject mono = GameObject.Find(Mono);
            // A mounted stereo meter and a loose mono one with a changed position, rotation and
            // mode, all of which the save must keep.
            Mount(GameObject.Find(Stereo), Boombox);
            mono.transform.position = new Vector3(1f, 2f, 3f);
            mono.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
            mono.GetComponent<VuMeter>().SwitchMode(1);
            loader.Save();

            // A loaded game, with no OnNewGame and no shop, so the meters come from the save.
            Start(newGame: false, shop: false);
            mono = GameObject.Find(Mono);
            Assert.Equal(("(1.00, 2.00, 3.00)", "(0.00, 90.00, 0.00)", (byte)1), (mono.transform.position.ToString(), mono.transform.localEulerAngles.ToString(), mono.GetComponent<VuMeter>().currentMode));
            Assert.Equal((Boombox, WhereAttached.boombox), (GameObject.Find(Stereo).transform.parent, GameObject.Find(Stereo).GetComponent<VuMeter>().trigger.where));

            // After OnNewGame the save file is gone, and with no save and no shop the stereo meter
            // lies at a fixed spot tagged PART.
            VuMeters mod = Start(newGame: true, shop: false);
            Assert.False(File.Exists(Path.Combine(ModLoader.GetModConfigFolder(mod), "vuMeters.save")));
            Assert.Equal(("(-10.00, 0.16, 6.28)", "PART"), (GameObject.Find(Stereo).transform.position.ToString(), GameObject.Find(Stereo).tag));
        }

        [Fact]
        public void TheSettingsHaveAHeaderATextAndTheVolumeCheckBoxOnByDefault()
        {
            VuMeters mod = Start();
            // Each setting as Name=value in the order Settings.Get returns them: the header and
            // the text have empty values, and the check box starts True.
            Assert.Equal(new[] { "VU Settings=", "If this settings is selected volume change will affect VU Meters.=", "Affected by volume change=True" }, Settings.Get(mod).Select(setting => setting.Name + "=" + setting.GetValue()));
        }
    }
}
