/*
 * Loads a digital dashboard prefab from an embedded asset bundle, attaches it to the car's stock
 * dashboard part and removes the stock gauges it replaces. OnLoad creates the bundle and, while
 * applyDashboard is set, calls ApplyDashboard. ApplyDashboard fills the static panel and dashboard
 * references that both setting callbacks later use. The sliders choose which of three panel meshes
 * is visible and whether dashMainHandler shows kilometres or miles.
 */
using MSCLoader;
using UnityEngine;
using System.IO;
using System;

namespace SatsumaDigidash
{
    public class SatsumaDigidash : Mod
    {
        public override string ID { get { return "SatsumaDigidash"; } }
        public override string Name { get { return "SatsumaDigidash"; } }
        public override string Author { get { return "cyvotor"; } }
        public override string Version { get { return "1.07"; } }
        public override bool UseAssetsFolder { get { return true; } }
        AssetBundle bundle;
        GameObject Dashboard;
        public static GameObject replacementDash;
        Material dashconsole, dashboardsurface, dashglass;
        public static GameObject woodPanel, plasticPanel, customPanel;
        public static bool applyDashboard = true;
        public override void ModSettings()
        {
            Settings.AddSlider(this, whichDashboard, 0, 2,"<color=green>Wooden</color>",
                "<color=cyan>Plastic</color>",
                "<color=teal>Custom</color>");
            Settings.AddSlider(this, whichUnits, 0, 1,
                "<color=green>Metric (KM)</color>",
                "<color=red>Imperial (Mi)</color>");
        }

        /// <summary>
        /// Slider value 0, 1 or 2 maps to the wooden, plastic or custom panel in setDash, which is
        /// passed as this setting's action.
        /// </summary>
        public static Settings whichDashboard = new Settings("whichDashboard", "Dashboard Panel", 0, setDash);
        /// <summary>
        /// Value 0 means metric; setUnits treats any other value as imperial.
        /// </summary>
        public static Settings whichUnits = new Settings("whichUnits", "Units", 0, setUnits);
        public static void setDash()
        {
            // The setting value is turned to text and parsed, so a slider value of 2 lands in case
            // 2. Any value outside 0 to 2 hits default and leaves the panels as they were. After a
            // matched case, exactly one panel is active.
            switch (int.Parse(whichDashboard.GetValue().ToString()))
            {
                default: return;
                case 0:
                    woodPanel.SetActive(true);
                    plasticPanel.SetActive(false);
                    customPanel.SetActive(false);
                    break;
                case 1:
                    woodPanel.SetActive(false);
                    plasticPanel.SetActive(true);
                    customPanel.SetActive(false);
                    break;
                case 2:
                    woodPanel.SetActive(false);
                    plasticPanel.SetActive(false);
                    customPanel.SetActive(true);
                    break;
            }
        }
        /// <summary>
        /// Reaches the handler through replacementDash, so it needs ApplyDashboard to have run
        /// first.
        /// </summary>
        public static void setUnits() => replacementDash.GetComponent<dashMainHandler>().metric = int.Parse(whichUnits.GetValue().ToString()) == 0;
        public override void OnLoad()
        {
            bundle = AssetBundle.CreateFromMemoryImmediate(Properties.Resources.digidash);
            if (applyDashboard)
            {
                ApplyDashboard();
            }
        }
        void ApplyDashboard()
        {
            // Unload(false) frees the bundle's data but keeps the instance just created.
            replacementDash = GameObject.Instantiate(bundle.LoadAsset<GameObject>("DigitalDash.prefab"));
            bundle.Unload(false);
            woodPanel = replacementDash.transform.Find("dashboard_meters/wood").gameObject;
            plasticPanel = replacementDash.transform.Find("dashboard_meters/plastic").gameObject;
            customPanel = replacementDash.transform.Find("dashboard_meters/custom").gameObject;

            // Called only after the three panel fields are set, because both callbacks dereference
            // them; this applies the saved settings to the new instance.
            setDash();
            setUnits();

            Dashboard = GameObject.Find("Database/DatabaseMechanics/DashboardMeters").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmGameObject("ThisPart").Value;
            // worldPositionStays false keeps the prefab's local pose relative to the dashboard. It
            // also makes the stock dashboard the parent that dashMainHandler reaches through
            // transform.parent.
            replacementDash.transform.SetParent(Dashboard.transform, false);
            // The stock console, surface and glass materials are captured before their meshes are
            // destroyed below, so the replacement keeps the car's own look.
            dashconsole = Dashboard.GetComponent<Renderer>().materials[0];
            dashboardsurface = Dashboard.GetComponent<Renderer>().materials[1];
            dashglass = Dashboard.transform.Find("GlassMesh").GetComponent<Renderer>().materials[0];
            // materials gives a copy of the array, so the slots are set on the copy and handed back.
            Material[] meterMaterials = replacementDash.transform.Find("dashboard_meters").GetComponent<Renderer>().materials;
            meterMaterials[0] = dashboardsurface;
            meterMaterials[1] = dashconsole;
            // Slot 2 keeps the prefab's own material; dashMainHandler drives its emission to light
            // and darken the display.
            meterMaterials[3] = dashglass;
            replacementDash.transform.Find("dashboard_meters").GetComponent<Renderer>().materials = meterMaterials;
            woodPanel.GetComponent<Renderer>().material = dashconsole;//These are just duplicates of meshes so I can turn off stuff
            // Any file in the mod's assets folder whose name starts with custom_dash, in any
            // letter case, becomes the custom panel texture. If several match, the one listed last
            // wins. If none match, the custom panel keeps its prefab texture.
            for (int i = 0; i < Directory.GetFiles(ModLoader.GetModAssetsFolder(this)).Length; i++)
            {
                if (Path.GetFileName(Directory.GetFiles(ModLoader.GetModAssetsFolder(this))[i]).ToLower().StartsWith("custom_dash"))
                {
                    isCustomExist = true;
                    customDashTex = LoadAssets.LoadTexture(this, Directory.GetFiles(ModLoader.GetModAssetsFolder(this))[i]);
                }
            }
            if (isCustomExist)
                customPanel.GetComponent<Renderer>().material.mainTexture = customDashTex;
            plasticPanel.GetComponent<Renderer>().material = dashboardsurface;

            // The stock RPM gauge and clock parts are each sent the REMOVE event on their own FSM
            // instead of being destroyed directly.
            GameObject.Find("Database/DatabaseMechanics/GaugeRPM").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmGameObject("ThisPart").Value.GetComponent<PlayMakerFSM>().SendEvent("REMOVE");
            GameObject.Find("Database/DatabaseMechanics/GaugeClock").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmGameObject("ThisPart").Value.GetComponent<PlayMakerFSM>().SendEvent("REMOVE");
            // The stock gauge and glass meshes, temperature and fuel gauges, warnings, odometer
            // digit objects, gauge triggers and pivot are destroyed. The dashboard's own mesh
            // renderer and filter are removed too, so only the replacement's meshes show, while
            // the object stays as parent for the knobs and the new dash.
            GameObject.Destroy(Dashboard.transform.Find("GaugesMesh").gameObject);
            GameObject.Destroy(Dashboard.transform.Find("GlassMesh").gameObject);
            GameObject.Destroy(Dashboard.transform.Find("Gauges/Speedometer").transform.GetChild(0).gameObject);
            GameObject.Destroy(Dashboard.transform.Find("Gauges/Temp").gameObject);
            GameObject.Destroy(Dashboard.transform.Find("Gauges/Fuel").gameObject);
            GameObject.Destroy(Dashboard.transform.Find("Warnings").gameObject);
            GameObject.Destroy(Dashboard.GetComponent<MeshRenderer>());
            GameObject.Destroy(Dashboard.GetComponent<MeshFilter>());
            GameObject.Destroy(Dashboard.transform.Find("Gauges/Odometer/000001").gameObject);
            GameObject.Destroy(Dashboard.transform.Find("Gauges/Odometer/000010").gameObject);
            GameObject.Destroy(Dashboard.transform.Find("Gauges/Odometer/000100").gameObject);
            GameObject.Destroy(Dashboard.transform.Find("Gauges/Odometer/001000").gameObject);
            GameObject.Destroy(Dashboard.transform.Find("Gauges/Odometer/010000").gameObject);
            GameObject.Destroy(Dashboard.transform.Find("Gauges/Odometer/100000").gameObject);
            GameObject.Destroy(Dashboard.transform.Find("TriggersGauge").gameObject);
            GameObject.Destroy(Dashboard.transform.Find("pivot_gauge").gameObject);

            Dashboard.transform.Find("Knobs/ButtonsDash/Hazard").localPosition = new Vector3(0.4419f, 0.6031864f, 0.8768259f);
            Dashboard.transform.Find("Knobs/KnobHazards").localPosition = new Vector3(0.4419f, 0.6031864f, 0.8768259f);//Hazards didn't want to show up
        }
        public static Texture2D customDashTex;
        public bool isCustomExist;
    }
}
