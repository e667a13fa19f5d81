/*
 * Adds LED audio level meters as a mod. OnLoad attaches SoundDbValue components to the radio
 * channels and to the player sources, adds a SpeakerWatcher to each of six speakers, and hands
 * those watchers to a RadioFollower. Meters come from two shop products, or, when no shop is
 * present, one mono and one stereo meter are spawned at a fixed spot. CreateTriggers builds ten
 * mount points near the speakers, and each one's VUTrigger lets the player click a meter into
 * place. OnSave records each meter's type, mode and either its mount point or its free pose, and
 * LoadSave rebuilds the meters from that record.
 */
using UnityEngine;
using MSCLoader;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using ModsShop;
using System;
using System.IO;
using System.Timers;

namespace vuMeters
{
	/// <summary>
	/// Saved with each meter; LoadSave uses it to choose the prefab and texture to rebuild.
	/// </summary>
	public enum VUtype{
		VULedStereo,
		VULedMono
	}

	/// <summary>
	/// Each value other than nowhere names one trigger built in CreateTriggers; nowhere marks a
	/// free-standing meter whose pose is saved instead.
	/// </summary>
	public enum WhereAttached{
		nowhere,boombox,satsuma,ferndale,ferndale2,gifu,gifu2,gifu3,hayo,hayo2,kek
	}
	/// <summary>
	/// One saved meter. OnSave fills the position and rotation fields only for a free-standing
	/// meter, and LoadSave reads them only when where is nowhere.
	/// </summary>
	public class VUSaveData{
		public float posX, posY, posZ;
		public float rotX, rotY, rotZ;
		public VUtype type;
		public byte mode;
		public WhereAttached where;
	}
	/// <summary>
	/// Root object written to vuMeters.save; entries follow the order of the vuMeters list at save
	/// time.
	/// </summary>
	public class VUSave{
		public List<VUSaveData> saveData = new List<VUSaveData>();
	}


	public class VuMeters : Mod
	{

		/// <summary>
		/// Checkbox added in ModSettings, on by default.
		/// </summary>
		public static Settings vu_affectVol = new Settings("vu_affectVol", "Affected by volume change", true);

		public override string ID => "vuMeters";
		public override string Name => "Audio Visualizers";
		public override string Author => "qualatec";
		public override string Version => "1.1";
		public override bool UseAssetsFolder => true;

		/// <summary>
		/// Removes the meter save so a new game does not rebuild meters from an earlier game.
		/// </summary>
		public override void OnNewGame() {
			if (File.Exists(Path.Combine(ModLoader.GetModConfigFolder(this), "vuMeters.save"))) {
				File.Delete(Path.Combine(ModLoader.GetModConfigFolder(this), "vuMeters.save"));
			}

		}

		/// <summary>
		/// Prefabs loaded from the asset bundle, plus the scene object whose first four children
		/// get level readers.
		/// </summary>
		GameObject vuStereo, vuMono, radioChannels, vuTrigg;
		SpeakerWatcher boomboxSPK, satsumaSPK, ferndaleSPK, gifuSPK, hayoSPK, kekSPK;
		Texture2D vuStereoT2D, vuMonoT2D;
		/// <summary>
		/// Every meter this mod spawns, in creation order; OnSave walks it, and LoadSave empties
		/// and refills it.
		/// </summary>
		List<GameObject> vuMeters;
		Sprite shopIcon;
		/// <summary>
		/// The ten mount triggers, kept so LoadSave can parent restored meters to them by
		/// WhereAttached value.
		/// </summary>
		GameObject boombox, satsuma, ferndale, ferndale2, gifu, gifu2, gifu3, hayo, hayo2, kek;
		public override void OnLoad()
		{
			vuMeters = new List<GameObject>();
			radioChannels = GameObject.Find("RadioChannels");
			// The scene object must have at least four children, or GetChild throws here.
			radioChannels.transform.GetChild(0).gameObject.AddComponent<SoundDbValue>();
			radioChannels.transform.GetChild(1).gameObject.AddComponent<SoundDbValue>();
			radioChannels.transform.GetChild(2).gameObject.AddComponent<SoundDbValue>();
			radioChannels.transform.GetChild(3).gameObject.AddComponent<SoundDbValue>();


			boomboxSPK = GameObject.Find("radio(itemx)").transform.Find("Speaker").gameObject.AddComponent<SpeakerWatcher>();
			satsumaSPK = GameObject.Find("SATSUMA(557kg, 248)/Electricity").AddComponent<SpeakerWatcher>();
			ferndaleSPK = GameObject.Find("FERNDALE(1630kg)/RadioPivot/Speaker").AddComponent<SpeakerWatcher>();
			gifuSPK = GameObject.Find("GIFU(750/450psi)/RadioPivot/Speaker").AddComponent<SpeakerWatcher>();
			hayoSPK = GameObject.Find("HAYOSIKO(1500kg, 250)/RadioPivot/Speaker").AddComponent<SpeakerWatcher>();
			kekSPK = GameObject.Find("KEKMET(350-400psi)/RadioPivot/Speaker").AddComponent<SpeakerWatcher>();
			// Cassette players are looked up under the speakers only when the CassetteTapes mod is
			// loaded.
			if (ModLoader.IsModPresent("CassetteTapes"))
			{
				boomboxSPK.transform.Find("Cassette Player").gameObject.AddComponent<SoundDbValue>();
				satsumaSPK.transform.Find("SpeakerDash/Cassette Player").gameObject.AddComponent<SoundDbValue>();
				ferndaleSPK.transform.Find("Cassette Player").gameObject.AddComponent<SoundDbValue>();
				gifuSPK.transform.Find("Cassette Player").gameObject.AddComponent<SoundDbValue>();
				hayoSPK.transform.Find("Cassette Player").gameObject.AddComponent<SoundDbValue>();
				kekSPK.transform.Find("Cassette Player").gameObject.AddComponent<SoundDbValue>();
			}
			// The Satsuma CD player sits under either SpeakerDash or SpeakerBass, so the reader
			// goes on whichever path is found.
			if(satsumaSPK.transform.Find ("SpeakerDash/CDPlayer") != null)
			{
				satsumaSPK.transform.Find("SpeakerDash/CDPlayer").gameObject.AddComponent<SoundDbValue>();
			}else{
				satsumaSPK.transform.Find("SpeakerBass/CDPlayer").gameObject.AddComponent<SoundDbValue>();
			}
			// RadioFollower gets all six watchers in this order: boombox, satsuma, ferndale, gifu,
			// hayo, kek.
			radioChannels.AddComponent<RadioFollower>().speakerWatchers = new SpeakerWatcher[]{boomboxSPK, satsumaSPK, ferndaleSPK, gifuSPK, hayoSPK, kekSPK};

			AssetBundle bundle = LoadAssets.LoadBundle(this, "vumeters.unity3d");
			vuStereo = bundle.LoadAsset<GameObject>("VUstereo.prefab");
			vuMono = bundle.LoadAsset<GameObject>("VUmono.prefab");
			vuTrigg = bundle.LoadAsset<GameObject>("VU_trig.prefab");
			shopIcon = bundle.LoadAsset<Sprite>("store.png");
			vuStereoT2D = LoadAssets.LoadTexture(this, "vuStereo.png", false);
			vuMonoT2D = LoadAssets.LoadTexture(this, "vuMono.png", false);
			// Unload(false) releases the bundle but keeps the prefabs and sprite already loaded
			// from it.
			bundle.Unload(false);

			if(GameObject.Find("Shop for mods") != null)
			{
				ShopItem shopItem =  GameObject.Find("Shop for mods").GetComponent<ShopItem>();
				ProductDetails monoProduct = new ProductDetails{
					productName = "LED VU meter",
					multiplePurchases = true,
					productCategory = "Meters",
					productIcon = shopIcon,
					productPrice = 250f
				};
				// A purchase calls BuyVU with the bought quantity; the mono meter costs 250 and
				// the stereo meter 500.
				shopItem.Add(this, monoProduct, ShopType.Teimo, BuyVU, vuMono);
				ProductDetails stereoProduct = new ProductDetails{
					productName = "LED VU meter (stereo)",
					multiplePurchases = true,
					productCategory = "Meters",
					productIcon = shopIcon,
					productPrice = 500f
				};
				shopItem.Add(this, stereoProduct, ShopType.Teimo, BuyVU2, vuStereo);
			}else{
				// With no shop, one meter of each type is spawned at a fixed world point. LoadSave
				// destroys these again if a save is found.
				GameObject stereoMeter = GameObject.Instantiate(vuStereo);
				stereoMeter.name = "LED VU Meter (Stereo)perkele";
				stereoMeter.transform.position = new Vector3(-10f, 0.16f, 6.28f);
				VuMeter stereoVuMeter = stereoMeter.AddComponent<VuMeter>();
				stereoVuMeter.VUtype = VUtype.VULedStereo;
				LoadAssets.MakeGameObjectPickable(stereoMeter);
				stereoMeter.transform.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = vuStereoT2D;
				vuMeters.Add(stereoMeter);
				GameObject monoMeter = GameObject.Instantiate(vuMono);
				monoMeter.name = "LED VU Meterperkele";
				monoMeter.transform.position = new Vector3(-10f, 0.16f, 6.28f);
				VuMeter monoVuMeter = monoMeter.AddComponent<VuMeter>();
				monoVuMeter.VUtype = VUtype.VULedMono;
				monoMeter.transform.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = vuMonoT2D;
				LoadAssets.MakeGameObjectPickable(monoMeter);
				vuMeters.Add(monoMeter);
			}

			
			// CreateTriggers must run before LoadSave, because LoadSave parents restored meters to
			// the trigger fields. Both need the SpeakerWatchers added above.
			CreateTriggers();
			LoadSave();
		}

		/// <summary>
		/// Shop callback for the mono product: spawns item.qty meters at the shop desk and adds
		/// each to vuMeters so it gets saved; a quantity of 0 spawns none.
		/// </summary>
		public void BuyVU(PurchaseInfo item)
		{
			for(int i = 0; i < item.qty; i++){
				GameObject monoMeter = GameObject.Instantiate(vuMono);
				// VUTrigger only accepts objects whose name starts with "LED VU Meter", so both
				// meter names keep that prefix.
				monoMeter.name = "LED VU Meterperkele";
				monoMeter.transform.position = TeimoSpawnLocation.desk;
				VuMeter monoVuMeter = monoMeter.AddComponent<VuMeter>();
				monoVuMeter.VUtype = VUtype.VULedMono;
				// The meter texture goes on the first child's renderer, so the prefab's first
				// child must carry the MeshRenderer.
				monoMeter.transform.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = vuMonoT2D;
				LoadAssets.MakeGameObjectPickable(monoMeter);
				vuMeters.Add(monoMeter);
			}
		}
		/// <summary>
		/// Shop callback for the stereo product; it mirrors BuyVU but uses the stereo prefab and
		/// texture.
		/// </summary>
		public void BuyVU2(PurchaseInfo item)
		{
			for(int i = 0; i < item.qty; i++){
				GameObject stereoMeter = GameObject.Instantiate(vuStereo);
				stereoMeter.name = "LED VU Meter (Stereo)perkele";
				stereoMeter.transform.position = TeimoSpawnLocation.desk;
				VuMeter stereoVuMeter = stereoMeter.AddComponent<VuMeter>();
				stereoVuMeter.VUtype = VUtype.VULedStereo;
				stereoMeter.transform.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = vuStereoT2D;
				LoadAssets.MakeGameObjectPickable(stereoMeter);
				vuMeters.Add(stereoMeter);
			}
		}
		/// <summary>
		/// Each trigger is an instance of the VU_trig prefab, parented with worldPositionStays
		/// false, so the offsets and angles below are local to the parent. Most hang off the
		/// speaker's parent, but the satsuma trigger hangs off its watcher object itself.
		/// </summary>
		void CreateTriggers()
		{
			boombox = GameObject.Instantiate(vuTrigg);
			boombox.transform.SetParent(boomboxSPK.transform.parent,false);
			boombox.transform.localEulerAngles = new Vector3(90f,0f,0f);
			boombox.transform.localPosition = new Vector3(0f,0.03f,0.13f);
			// AddComponent and the following GetComponent return the same VUTrigger, which is
			// given its speaker and its save key.
			boombox.AddComponent<VUTrigger>().sw = boomboxSPK;
			boombox.GetComponent<VUTrigger>().where = WhereAttached.boombox;

			satsuma = GameObject.Instantiate(vuTrigg);
			satsuma.transform.SetParent(satsumaSPK.transform,false);
			satsuma.transform.localEulerAngles = new Vector3(0f,0f,0f);
			satsuma.transform.localPosition = new Vector3(0f,0.19f,0.58f);
			satsuma.AddComponent<VUTrigger>().sw = satsumaSPK;
			satsuma.GetComponent<VUTrigger>().where = WhereAttached.satsuma;

			ferndale = GameObject.Instantiate(vuTrigg);
			ferndale.transform.SetParent(ferndaleSPK.transform.parent,false);
			ferndale.transform.localEulerAngles = new Vector3(-90f,0f,180f);
			ferndale.transform.localPosition = new Vector3(0f,-0.05f,-0.05f);
			ferndale.AddComponent<VUTrigger>().sw = ferndaleSPK;
			ferndale.GetComponent<VUTrigger>().where = WhereAttached.ferndale;

			// The second Ferndale mount sits 0.35 further along local z than the first (-0.05 to
			// 0.3) and is tilted 10 degrees less about x.
			ferndale2 = GameObject.Instantiate(vuTrigg);
			ferndale2.transform.SetParent(ferndaleSPK.transform.parent,false);
			ferndale2.transform.localEulerAngles = new Vector3(-80f,0f,180f);
			ferndale2.transform.localPosition = new Vector3(0f,-0.06f,0.3f);
			ferndale2.AddComponent<VUTrigger>().sw = ferndaleSPK;
			ferndale2.GetComponent<VUTrigger>().where = WhereAttached.ferndale2;

			// The three Gifu mounts differ only in local x: -0.15, 0.15 and 0.83.
			gifu = GameObject.Instantiate(vuTrigg);
			gifu.transform.SetParent(gifuSPK.transform.parent,false);
			gifu.transform.localEulerAngles = new Vector3(-90f,0f,180f);
			gifu.transform.localPosition = new Vector3(-0.15f,-0.03f,0f);
			gifu.AddComponent<VUTrigger>().sw = gifuSPK;
			gifu.GetComponent<VUTrigger>().where = WhereAttached.gifu;

			gifu2 = GameObject.Instantiate(vuTrigg);
			gifu2.transform.SetParent(gifuSPK.transform.parent,false);
			gifu2.transform.localEulerAngles = new Vector3(-90f,0f,180f);
			gifu2.transform.localPosition = new Vector3(0.15f,-0.03f,0f);
			gifu2.AddComponent<VUTrigger>().sw = gifuSPK;
			gifu2.GetComponent<VUTrigger>().where = WhereAttached.gifu2;

			gifu3 = GameObject.Instantiate(vuTrigg);
			gifu3.transform.SetParent(gifuSPK.transform.parent,false);
			gifu3.transform.localEulerAngles = new Vector3(-90f,0f,180f);
			gifu3.transform.localPosition = new Vector3(0.83f,-0.03f,0f);
			gifu3.AddComponent<VUTrigger>().sw = gifuSPK;
			gifu3.GetComponent<VUTrigger>().where = WhereAttached.gifu3;

			// The two Hayosiko mounts mirror each other along local z, at 0.11 and -0.11.
			hayo = GameObject.Instantiate(vuTrigg);
			hayo.transform.SetParent(hayoSPK.transform.parent,false);
			hayo.transform.localEulerAngles = new Vector3(-90f,0f,180f);
			hayo.transform.localPosition = new Vector3(0f,0f,0.11f);
			hayo.AddComponent<VUTrigger>().sw = hayoSPK;
			hayo.GetComponent<VUTrigger>().where = WhereAttached.hayo;
			hayo2 = GameObject.Instantiate(vuTrigg);
			hayo2.transform.SetParent(hayoSPK.transform.parent,false);
			hayo2.transform.localEulerAngles = new Vector3(-90f,0f,180f);
			hayo2.transform.localPosition = new Vector3(0f,-0.02f,-0.11f);
			hayo2.AddComponent<VUTrigger>().sw = hayoSPK;
			hayo2.GetComponent<VUTrigger>().where = WhereAttached.hayo2;

			kek = GameObject.Instantiate(vuTrigg);
			kek.transform.SetParent(kekSPK.transform.parent,false);
			kek.transform.localEulerAngles = new Vector3(-90f,0f,180f);
			kek.transform.localPosition = new Vector3(-0.15f,0f,0f);
			kek.AddComponent<VUTrigger>().sw = kekSPK;
			kek.GetComponent<VUTrigger>().where = WhereAttached.kek;
		}
		/// <summary>
		/// Builds the settings page with a header, an explanation line and the volume checkbox.
		/// </summary>
		public override void ModSettings()
		{
			Settings.AddHeader(this, "VU Settings", new Color32(0, 128, 0, 255));
			Settings.AddText(this, "If this settings is selected volume change will affect VU Meters.");
			Settings.AddCheckBox(this, vu_affectVol);

		}

		/// <summary>
		/// Rebuilds meters from vuMeters.save. When no save is returned, the meters spawned in
		/// OnLoad stay as they are.
		/// </summary>
		void LoadSave(){
			VUSave save = SaveLoad.DeserializeSaveFile<VUSave>(this, "vuMeters.save");
			if(save != null){
				// Meters from the no-shop branch of OnLoad are destroyed first so they are not
				// doubled by the saved ones. With the shop present, the list is still empty here.
				if(vuMeters.Count > 0){
					for(int i = 0; i < vuMeters.Count; i++)
					{
						GameObject.Destroy(vuMeters[i]);
					}
					vuMeters.Clear();
				}
				for(int i = 0; i < save.saveData.Count; i++)
				{
					GameObject saveMeter = null;
					switch(save.saveData[i].type)
					{
						case VUtype.VULedStereo:
							saveMeter = GameObject.Instantiate(vuStereo);
							saveMeter.name = "LED VU Meter (Stereo)perkele";
							// This default position is replaced below, either by the saved pose or
							// by the mount point.
							saveMeter.transform.position = new Vector3(-10f, 0.16f, 6.28f);
							VuMeter stereoVuMeter = saveMeter.AddComponent<VuMeter>();
							stereoVuMeter.VUtype = VUtype.VULedStereo;
							saveMeter.transform.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = vuStereoT2D;
							LoadAssets.MakeGameObjectPickable(saveMeter);
							vuMeters.Add(saveMeter);
							break;
						case VUtype.VULedMono:
							saveMeter = GameObject.Instantiate(vuMono);
							saveMeter.name = "LED VU Meterperkele";
							saveMeter.transform.position = new Vector3(-10f, 0.16f, 6.28f);
							VuMeter monoVuMeter = saveMeter.AddComponent<VuMeter>();
							monoVuMeter.VUtype = VUtype.VULedMono;
							saveMeter.transform.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = vuMonoT2D;
							LoadAssets.MakeGameObjectPickable(saveMeter);
							vuMeters.Add(saveMeter);
							break;
					}
					// The saved mode is restored before the meter is placed.
					saveMeter.GetComponent<VuMeter>().SwitchMode(save.saveData[i].mode);
					if(save.saveData[i].where == WhereAttached.nowhere)
					{
						// The saved angles were read as localEulerAngles from an unparented meter,
						// so applying them as local angles gives the same world rotation.
						saveMeter.transform.position = new Vector3(save.saveData[i].posX, save.saveData[i].posY, save.saveData[i].posZ);
						saveMeter.transform.localEulerAngles = new Vector3(save.saveData[i].rotX, save.saveData[i].rotY,save.saveData[i].rotZ);
					}else{
						// Each mount value parents the meter to the matching trigger, and continue
						// then moves on to the next saved entry.
						switch(save.saveData[i].where){
							case WhereAttached.nowhere:
								continue;
							case WhereAttached.boombox:
								// Attach puts the meter at the trigger's local origin, which is
								// the mount point.
								saveMeter.transform.SetParent(boombox.transform,false);
								saveMeter.GetComponent<VuMeter>().Attach(true, false);
								continue;
							case WhereAttached.satsuma:
								saveMeter.transform.SetParent(satsuma.transform,false);
								saveMeter.GetComponent<VuMeter>().Attach(true, false);
								continue;
							case WhereAttached.ferndale:
								saveMeter.transform.SetParent(ferndale.transform,false);
								saveMeter.GetComponent<VuMeter>().Attach(true, false);
								continue;
							case WhereAttached.ferndale2:
								saveMeter.transform.SetParent(ferndale2.transform,false);
								saveMeter.GetComponent<VuMeter>().Attach(true, false);
								continue;
							case WhereAttached.gifu:
								saveMeter.transform.SetParent(gifu.transform,false);
								saveMeter.GetComponent<VuMeter>().Attach(true, false);
								continue;
							case WhereAttached.gifu2:
								saveMeter.transform.SetParent(gifu2.transform,false);
								saveMeter.GetComponent<VuMeter>().Attach(true, false);
								continue;
							case WhereAttached.gifu3:
								saveMeter.transform.SetParent(gifu3.transform,false);
								saveMeter.GetComponent<VuMeter>().Attach(true, false);
								continue;
							case WhereAttached.hayo:
								saveMeter.transform.SetParent(hayo.transform,false);
								saveMeter.GetComponent<VuMeter>().Attach(true, false);
								continue;
							case WhereAttached.hayo2:
								saveMeter.transform.SetParent(hayo2.transform,false);
								saveMeter.GetComponent<VuMeter>().Attach(true, false);
								continue;
							case WhereAttached.kek:
								saveMeter.transform.SetParent(kek.transform,false);
								saveMeter.GetComponent<VuMeter>().Attach(true, false);
								continue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes one entry per spawned meter and replaces the whole save file each time.
		/// </summary>
		public override void OnSave()
		{
			VUSave save = new VUSave();
			for(int i = 0; i < vuMeters.Count; i++){
				VUSaveData vud = new VUSaveData();
				vud.type = vuMeters[i].GetComponent<VuMeter>().VUtype;
				vud.mode = vuMeters[i].GetComponent<VuMeter>().currentMode;
				// A mounted meter saves only its mount value, because LoadSave rebuilds its pose
				// from the trigger. A loose meter saves its world pose and leaves where at its
				// default, nowhere.
				if(vuMeters[i].GetComponent<VuMeter>().trigger != null)
				{
					vud.where = vuMeters[i].GetComponent<VuMeter>().trigger.where;
				}else{
					vud.posX = vuMeters[i].transform.position.x;
					vud.posY = vuMeters[i].transform.position.y;
					vud.posZ = vuMeters[i].transform.position.z;
					vud.rotX = vuMeters[i].transform.localEulerAngles.x;
					vud.rotY = vuMeters[i].transform.localEulerAngles.y;
					vud.rotZ = vuMeters[i].transform.localEulerAngles.z;
				}
				save.saveData.Add(vud);

			}
			SaveLoad.SerializeSaveFile<VUSave>(this, save, "vuMeters.save");
		}
	}

	/// <summary>
	/// Mount point near a speaker. While a meter is inside its collider it raises the global
	/// assemble flag, and a left click mounts the meter.
	/// </summary>
	public class VUTrigger: MonoBehaviour{
		public SpeakerWatcher sw;
		public WhereAttached where;
		/// <summary>
		/// Set by OnTriggerStay and cleared on exit or after mounting, so Update only acts while a
		/// meter is present.
		/// </summary>
		bool entered = false;
		GameObject meter;
		FsmBool assemble;
		FsmString interactionText;
		void Start(){
			// Global PlayMaker variables are fetched once in Start and written by the trigger
			// callbacks below.
			assemble = PlayMakerGlobals.Instance.Variables.FindFsmBool("GUIassemble");
			interactionText = PlayMakerGlobals.Instance.Variables.FindFsmString("GUIinteraction");  
		}
		void Update(){
			if(entered){
				assemble.Value = true;
				// A click while a meter is inside the trigger mounts it: the meter is parented to
				// the trigger, and Attach snaps it onto the trigger's origin and orientation.
				if(Input.GetMouseButtonDown(0)){
					meter.transform.SetParent(transform,false);
					// entered is cleared first, and the trigger now has a child, so OnTriggerStay
					// stops reselecting this meter.
					entered = false;
					meter.GetComponent<VuMeter>().Attach(true, true);
					assemble.Value = false;
				}
			}
		}
		void OnTriggerStay(Collider other){
			// A trigger with a child already holds a meter, so it ignores any other meter entering
			// it.
			if(transform.childCount > 0)
			{
				return;
			}
			// The name prefix matches both meter names set in VuMeters. The meter is only taken
			// when the colliding object has a parent.
			if(other.name.StartsWith("LED VU Meter")  && other.transform.parent != null){
				meter = other.gameObject;
				entered = true;
				assemble.Value = true;
			}
		}
		/// <summary>
		/// Leaving the trigger clears the prompt text and the assemble flag and forgets the meter,
		/// so a later click does nothing.
		/// </summary>
		void OnTriggerExit(){
			assemble.Value = false;
			interactionText.Value = String.Empty;
			entered = false;
			meter = null;
		}
	}


}
