/*
 * Loads the mod's asset bundle once the game loads, places a lamp model in the yard, then puts a
 * light object under the garage light and lines it up above the lamp.
 */
using System;
using UnityEngine;
using MSCLoader;

namespace Lantern
{
    public class Lantern : Mod
    {


        public override string ID => "Lantern";
        public override string Name => "Lantern";
        public override string Author => "Alex Modder";
        public override string Version => "1.0";
        public override bool UseAssetsFolder => true;


        public override void OnLoad()
        {
            // The bundle is read from the mod's assets folder, which UseAssetsFolder enables.
            AssetBundle bund = LoadAssets.LoadBundle(this, "lantern.unity3d");
            ((GameObject)UnityEngine.Object.Instantiate(bund.LoadAsset("Lamp 1.prefab"))).transform.position = new Vector3(-10, -0.6f, 22);

            GameObject light = GameObject.Find("YARD").transform.FindChild("Building/Dynamics/HouseElectricity/ElectricAppliances/Garage/LightGarage3").gameObject;
            GameObject lamp = (GameObject)UnityEngine.Object.Instantiate(bund.LoadAsset("Light.prefab"));
            lamp.transform.SetParent(light.transform);
            // Setting position after SetParent still uses world coordinates: two units above the
            // lamp and slightly offset.
            lamp.transform.position = new Vector3(-10, 1.4f, 22.05f);

            // Passing false frees the bundle but keeps the objects already instantiated from it.
            bund.Unload(false);
        }
    }
}
