using MSCLoader;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace BovSound
{
    public class BovSound : Mod
    {
        #region Variable Declaration
        private GameObject player;
        private GameObject satsuma;
        private Drivetrain satsumaDriveTrain;
        private AudioSource audioSource;
        /// <summary>
        /// These are static, so loaded clips live as long as the type, not one instance.
        /// </summary>
        private static List<AudioClip> audioClips = new List<AudioClip>(); //What we're matipulating.
        private static FileInfo[] files;
        private static string[] fileTypes = new string[] { "wav" }; // Supported file extensions.

        bool soundDisabled = false;// Records if the sound feature is disabled.
        private float soundVolume = 0.1f; // Sound volume, default 0.1f;
        private int rememberGear = 1; //This records the previous gear, used for gear shift sound.
        List<AudioSource> carSources = new List<AudioSource>();
        private string loadThisFile; // Record file, Used to load the file.
        private string audioFolder = @"./Audio/"; // Used to define where the audio files are loaded from, Currently supported WAVE files.
        #endregion  
        #region Mandatory Stuff
        //Mod ID
        public override string ID => "BovSound";

        //Mod Name (Displayed in mod loader)
        public override string Name => "BovSound";

        //Author name string
        public override string Author => "J. Sample";

        //Mod Version
        public override string Version => "1.1";

        //Set to false if your mod doesn't have an Assets folder (Or you don't plan on using this folder)
        public override bool UseAssetsFolder => false;

        #endregion

        public override void OnLoad()//When the mod loads.
        {
            //Debug: Write some text
            ModConsole.Print($"{Name}: starting setup sequence.");
            setup();
            GetAudioFile();
        }
      

        void GetAudioFile()//Load all supported files, can load multiple files.
        {
            if (Directory.Exists(audioFolder))//Checks for a directroy.
            {
                DirectoryInfo d = new DirectoryInfo(audioFolder);
                files = d.GetFiles();
                // A folder that exists but is empty disables the sound. Non-empty folders with no
                // valid types are caught by the clip count in Update.
                if (files.Length != 0)
                {
                    foreach(FileInfo file in files)
                    {
                        string extension = file.Extension;
                        if(ValidType(extension))
                        {
                            loadThisFile = file.FullName;
                            LoadFile();
                        }
                        
                    }
                }
                else
                {
                    ModConsole.Print($"{Name}: Detected no audio files. Disabling...");
                    soundDisabled = true;
                }
              
            }
            else
            {
                ModConsole.Print($"{Name}: Could not find Audio folder.");
                soundDisabled = true;
            }
            
            
        }

        bool ValidType(string extension)
        {
            foreach (string t in fileTypes)
            {
                // This is a case-sensitive substring test, so ".wav" and ".wave" pass but ".WAV"
                // does not.
                if (extension.IndexOf(t) > -1)
                    return true;
            }
            return false;
        }

        void LoadFile()//loads files
        {
            try
            {
                WWW w = new WWW("file:///" + loadThisFile);
                AudioClip clip;
                clip = w.audioClip;
                // The clip is read again only after the request completes, so the list gets the
                // finished clip.
                while (!w.isDone) { }//Wait
                clip = w.GetAudioClip(false);
                audioClips.Add(clip);
                ModConsole.Print($"{Name}: Sound loaded.");
            } 
            catch (System.Exception)
            {
                // A single failing file disables the sound for all files, even those already
                // loaded.
                ModConsole.Print($"{Name}: Could'nt load audio. Disabling...");
                soundDisabled = true;
            }
        }

        void setup()// Define game objects.
        {
            ModConsole.Print($"{Name}: Loading ");
                        
            player = GameObject.Find("PLAYER");
            // Get the default car overall sound controller and copy it's controller.
            satsuma = GameObject.Find("SATSUMA(557kg, 248)");
            if (player != null)
            {
                foreach (Transform child in satsuma.transform)
                {
                    if (child.name == "audio")
                        carSources.Add(child.GetComponent<AudioSource>());
                }
                // This takes the tenth child named "audio" in transform order, so at least ten
                // such children are needed.
                audioSource = carSources[9];//Use the same source as normal audio.
                                     //audioSource would need customization for different controllers.
            }
            if (satsuma != null)
            {
                //Get reference to the drivetrain
                satsumaDriveTrain = satsuma.GetComponent<Drivetrain>();
            }
            ModConsole.Print($"{Name}: References loaded.");
        }
                
        public override void Update() //Main update 
        {      
            
            // Fires only on an upshift into gear 2 or higher, above 3500 rpm and above 30 rounded
            // differential speed. For example, shifting 2 to 3 at 4000 rpm and 40 speed plays
            // once; on the next frame the gear equals rememberGear, so the else branch runs.
            if (satsumaDriveTrain.gear != 0
                && satsumaDriveTrain.gear != 1
                && satsumaDriveTrain.gear != rememberGear// no repeat of 4 more than once'
                && satsumaDriveTrain.gear > rememberGear
                && satsumaDriveTrain.rpm > 3500
                && Mathf.Round(satsumaDriveTrain.differentialSpeed) > 30)//player needs to be travlling a fair speed. 
            {
                // Playing needs the feature enabled and at least one loaded clip, because a folder
                // holding only non-WAV files leaves soundDisabled false with an empty list. Only
                // the first loaded clip is ever played.
                if (!soundDisabled && audioClips.Count > 0)
                {
                    audioSource.PlayOneShot(audioClips[0], soundVolume);
                    rememberGear = satsumaDriveTrain.gear;
                }
                else
                {
                    ModConsole.Print($"{Name}: Feature disabled. Check installation..");
                }

            }
            else
            {
                // Tracking the current gear every frame that doesn't play means a downshift
                // followed by an upshift can trigger the sound again.
                rememberGear = satsumaDriveTrain.gear;
            }
        }       
    }
}
