using HutongGames.PlayMaker;
using ModsShop;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds just the parts of the game world that the five mods look up, with plausible values.
    /// </summary>
    public static class World
    {
        public static void Build()
        {
            Host.Reset();
            Camera.main = Child(new GameObject("PLAYER"), "FPSCamera").AddComponent<Camera>();

            GameObject car = new GameObject("SATSUMA(557kg, 248)");
            car.transform.position = new Vector3(-5f, 0f, 15f);
            Drivetrain drivetrain = car.AddComponent<Drivetrain>();
            drivetrain.gear = 1;
            drivetrain.rpm = 900f;
            drivetrain.engineFrictionFactor = 0.1f;
            for (int i = 0; i < 10; i++)
            {
                Child(car, "audio").AddComponent<AudioSource>();
            }
            GameObject oil = Child(car, "CarSimulation/Engine/Oil");
            Fsm(oil);
            Fsm(oil, Float("OilPressureBar", 3f));
            Fsm(Child(car, "CarSimulation/Car/Cooling"), Float("CoolantTemp", 85f));
            Fsm(Child(car, "CarSimulation/Car/Electrics"), Float("Volts", 12.4f), Float("Charging", 0.2f), Float("FuelLevel", 30f), Bool("ElectricsOK", true));
            GameObject fuel = Child(car, "CarSimulation/Engine/Fuel");
            Fsm(fuel, Bool("FuelOK", true));
            Fsm(fuel, Float("AirFuelMixture", 14.7f));
            GameObject combustion = Child(car, "CarSimulation/Engine/Combustion");
            Fsm(combustion, Bool("CombustionOK", true), new FsmInt { Name = "Power", Value = 4 }, Float("SparkTimingMultiplier", 1f));
            Fsm(combustion, Bool("PowertrainOK", true));
            foreach (string light in new[] { "Indicators/Left", "Indicators/Right", "BeamsLong", "BeamsShort" })
            {
                Child(car, "Electricity/PowerON/" + light).SetActive(false);
            }
            Child(car, "Electricity/SpeakerDash/CDPlayer").AddComponent<AudioSource>();

            GameObject dashboard = Child(car, "Dashboard/dashboard meters");
            dashboard.AddComponent<MeshRenderer>().materials = new[] { new Material { name = "console" }, new Material { name = "surface" } };
            dashboard.AddComponent<MeshFilter>();
            Child(dashboard, "GlassMesh").AddComponent<MeshRenderer>().material = new Material { name = "glass" };
            foreach (string part in new[] { "GaugesMesh", "Gauges/Speedometer/needle", "Gauges/Temp", "Gauges/Fuel", "Warnings", "TriggersGauge", "pivot_gauge", "Knobs/ButtonsDash/Hazard", "Knobs/KnobHazards" })
            {
                Child(dashboard, part);
            }
            for (int digit = 1; digit <= 100000; digit *= 10)
            {
                Child(dashboard, "Gauges/Odometer/" + digit.ToString("D6"));
            }
            Fsm(dashboard.transform.Find("Gauges/Odometer").gameObject, new FsmInt { Name = "OdometerReading", Value = 1000 });
            GameObject choke = Child(dashboard, "Knobs/ButtonsDash/Choke");
            Fsm(choke);
            Fsm(choke, Float("ChokeLevel", 0f));
            Fsm(Child(dashboard, "Knobs/ButtonsDash/LightModes"), new FsmInt { Name = "Selection", Value = 0 });

            GameObject database = new GameObject("Database");
            Fsm(Child(database, "DatabaseMechanics/DashboardMeters"), Part(dashboard), Bool("Installed", true), Bool("Bolted", true));
            Fsm(Child(database, "DatabaseMechanics/GaugeRPM"), Part(Fsm(Child(car, "Dashboard/gauge rpm")).gameObject));
            Fsm(Child(database, "DatabaseMechanics/GaugeClock"), Part(Fsm(Child(car, "Dashboard/gauge clock")).gameObject));
            foreach (string wiring in new[] { "WiringDash1", "WiringDash2", "WiringFueltank" })
            {
                Fsm(Child(database, "DatabaseWiring/" + wiring), Bool("Installed", true));
            }
            Fsm(Child(new GameObject("MAP"), "SUN/Pivot/SUN"), new FsmInt { Name = "Time", Value = 14 }, Float("Minutes", 30.5f)).FsmName = "Color";
            Child(new GameObject("YARD"), "Building/Dynamics/HouseElectricity/ElectricAppliances/Garage/LightGarage3").transform.position = new Vector3(-10f, 2.4f, 22f);

            // The four radio channels play a tone; the game has moved the first to the car's speaker.
            AudioClip tone = AudioClip.Create("radio", 8000, 1, 8000, false);
            var samples = new float[8000];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = 0.5f * Mathf.Sin(2f * 3.14159f * 440f * i / 8000f);
            }
            tone.SetData(samples, 0);
            GameObject channels = new GameObject("RadioChannels");
            for (int i = 0; i < 4; i++)
            {
                AudioSource channel = Child(channels, "Channel" + i).AddComponent<AudioSource>();
                channel.clip = tone;
                channel.loop = true;
                channel.Play();
            }
            channels.transform.GetChild(0).position = car.transform.position;
            string[] radios = { "radio(itemx)", "FERNDALE(1630kg)", "GIFU(750/450psi)", "HAYOSIKO(1500kg, 250)", "KEKMET(350-400psi)" };
            for (int i = 0; i < radios.Length; i++)
            {
                GameObject radio = new GameObject(radios[i]);
                radio.transform.position = new Vector3(20f * i, 0.5f, -30f);
                Child(radio, i == 0 ? "Speaker" : "RadioPivot/Speaker");
            }

            new GameObject("Shop for mods").AddComponent<ShopItem>();
            PlayMakerGlobals.Instance.Variables.Add(Bool("GUIassemble", false));
            PlayMakerGlobals.Instance.Variables.Add(new FsmString { Name = "GUIinteraction", Value = "" });
        }

        /// <summary>Makes the path below parent, the last object always new.</summary>
        public static GameObject Child(GameObject parent, string path)
        {
            Transform at = parent.transform;
            string[] names = path.Split('/');
            for (int i = 0; i < names.Length; i++)
            {
                Transform next = i < names.Length - 1 ? at.Find(names[i]) : null;
                if (next == null)
                {
                    next = new GameObject(names[i]).transform;
                    next.SetParent(at, false);
                }
                at = next;
            }
            return at.gameObject;
        }

        static PlayMakerFSM Fsm(GameObject go, params NamedVariable[] variables)
        {
            PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
            foreach (NamedVariable variable in variables)
            {
                fsm.FsmVariables.Add(variable);
            }
            return fsm;
        }

        static FsmFloat Float(string name, float value) => new FsmFloat { Name = name, Value = value };
        static FsmBool Bool(string name, bool value) => new FsmBool { Name = name, Value = value };
        static FsmGameObject Part(GameObject part) => new FsmGameObject { Name = "ThisPart", Value = part };
    }
}
