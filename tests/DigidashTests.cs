using System.Globalization;
using System.Linq;
using System.Reflection;
using Example;
using HutongGames.PlayMaker;
using SatsumaDigidash;
using UnityEngine;
using Xunit;
using Digidash = SatsumaDigidash.SatsumaDigidash;

namespace Tests
{
    public class DigidashTests
    {
        const string Car = "SATSUMA(557kg, 248)";
        const string Electrics = Car + "/CarSimulation/Car/Electrics";
        readonly Loader loader;
        readonly dashMainHandler dash;

        public DigidashTests()
        {
            // The settings are static and keep their values between tests, so a slider left at
            // another value by an earlier test would change the panel and units seen here.
            Digidash.whichDashboard.Value = 0;
            Digidash.whichUnits.Value = 0;
            loader = Game.Start(new Digidash(), () => AssetBundle.Give("DigitalDash.prefab", Prefab()));
            dash = Digidash.replacementDash.GetComponent<dashMainHandler>();
        }

        /// <summary>
        /// The DigitalDash with the parts that the code looks up: dashboard_meters with its four
        /// materials and three panels, and a dashMainHandler wired to its lights, texts, clock and
        /// four bar gauges of 40 segments.
        /// </summary>
        static GameObject Prefab()
        {
            var prefab = new GameObject("DigitalDash");
            GameObject meters = World.Child(prefab, "dashboard_meters");
            // Four slots: the tests read slots 0, 1 and 3 by the material names assigned to them,
            // and slot 2 as the screen that dims.
            meters.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material(), new Material(), new Material() };
            foreach (string panel in new[] { "wood", "plastic", "custom" })
            {
                World.Child(meters, panel).AddComponent<MeshRenderer>().material = new Material();
            }
            dashMainHandler handler = prefab.AddComponent<dashMainHandler>();
            (handler.onMatt, handler.offMatt) = (new Material { name = "on" }, new Material { name = "off" });
            // Every public field gets a child named after it, whatever its type. Renderer,
            // TextMesh and materialArrayHandler fields are also filled with a matching component.
            foreach (FieldInfo field in typeof(dashMainHandler).GetFields())
            {
                GameObject part = World.Child(prefab, field.Name);
                if (field.FieldType == typeof(Renderer))
                {
                    field.SetValue(handler, part.AddComponent<MeshRenderer>());
                }
                else if (field.FieldType == typeof(TextMesh))
                {
                    field.SetValue(handler, part.AddComponent<TextMesh>());
                }
                else if (field.FieldType == typeof(materialArrayHandler))
                {
                    // Each gauge shares the handler's off material, gets its own unnamed on
                    // material, and shows its value in one TextMesh on the part itself.
                    materialArrayHandler gauge = part.AddComponent<materialArrayHandler>();
                    // All 40 segments are named segment, and Lit counts them by the material they
                    // hold.
                    gauge.renderer = Enumerable.Range(0, 40).Select(i => (Renderer)World.Child(part, "segment").AddComponent<MeshRenderer>()).ToArray();
                    (gauge.onMatt, gauge.offMatt, gauge.textDisplays) = (new Material(), handler.offMatt, new[] { part.AddComponent<TextMesh>() });
                    field.SetValue(handler, gauge);
                }
            }
            // This has to come after the loop, because it needs the clock TextMesh that the loop
            // put in place.
            handler.clockThing = handler.clock.gameObject.AddComponent<DigitalClock>();
            return prefab;
        }

        /// <summary>
        /// index picks one of several PlayMakerFSM components on the same object.
        /// </summary>
        static FsmVariables Fsm(string path, int index = 0) => GameObject.Find(path).GetComponents<PlayMakerFSM>()[index].FsmVariables;
        static Drivetrain Drivetrain => GameObject.Find(Car).GetComponent<Drivetrain>();
        /// <summary>
        /// The array is ordered volts, mixture, speed, odometer, clock.
        /// </summary>
        string[] Texts => new[] { dash.chargeVolts, dash.AFR, dash.speedo, dash.odometer, dash.clock }.Select(text => text.text).ToArray();
        Renderer[] Lights => new[] { dash.leftSig, dash.rightSig, dash.oilPres, dash.chargeWarn, dash.lowBeam, dash.highBeam, dash.choke, dash.checkEngine, dash.overheat, dash.fuel };
        bool[] Panels => new[] { "wood", "plastic", "custom" }.Select(panel => dash.transform.Find("dashboard_meters/" + panel).gameObject.activeSelf).ToArray();
        int Lit(materialArrayHandler gauge) => gauge.renderer.Count(segment => segment.material == gauge.onMatt);

        [Fact]
        public void InstallsOnTheDashboardPartInPlaceOfTheStockGauges()
        {
            // The stock dashboard part that the dash is parented to; the stock pieces below must
            // be gone from it.
            Transform part = GameObject.Find(Car + "/Dashboard/dashboard meters").transform;
            Assert.Same(part, dash.transform.parent);
            Assert.Equal(new[] { true, false, false }, Panels);
            Assert.True(dash.metric);
            Material[] materials = dash.transform.Find("dashboard_meters").GetComponent<Renderer>().materials;
            Assert.Equal(new[] { "surface", "console", "glass" }, new[] { materials[0].name, materials[1].name, materials[3].name });
            Assert.Equal(new[] { "console", "surface" }, new[] { "wood", "plastic" }.Select(panel => dash.transform.Find("dashboard_meters/" + panel).GetComponent<Renderer>().material.name));
            Assert.Equal("custom_dash", dash.transform.Find("dashboard_meters/custom").GetComponent<Renderer>().material.mainTexture.name);
            foreach (string gauge in new[] { "gauge rpm", "gauge clock" })
            {
                // Each of the two stock gauges must have received exactly one event, REMOVE.
                Assert.Equal("REMOVE", Assert.Single(GameObject.Find("Dashboard/" + gauge).GetComponent<PlayMakerFSM>().sentEvents));
            }
            foreach (string stock in new[] { "GaugesMesh", "GlassMesh", "Gauges/Speedometer/needle", "Gauges/Temp", "Gauges/Fuel", "Warnings", "Gauges/Odometer/000001", "Gauges/Odometer/100000", "TriggersGauge", "pivot_gauge" })
            {
                Assert.Null(part.Find(stock));
            }
            Assert.Null(part.GetComponent<MeshRenderer>());
            // The hazard knob is expected at this moved local position.
            Assert.Equal("(0.44, 0.60, 0.88)", part.Find("Knobs/KnobHazards").localPosition.ToString());
        }

        [Fact]
        public void TheSlidersShowOnePanelAndSetTheUnits()
        {
            // Changing a slider takes effect at once, without running a frame.
            Digidash.whichDashboard.ChangeValue(2);
            Assert.Equal(new[] { false, false, true }, Panels);
            Digidash.whichDashboard.ChangeValue(1);
            Assert.Equal(new[] { false, true, false }, Panels);
            Digidash.whichUnits.ChangeValue(1);
            Assert.False(dash.metric);
        }

        [Fact]
        public void ShowsTheReadingsWhilePoweredAndBlanksOnceWithout()
        {
            // The readings keep their dot where the player's locale writes a decimal comma.
            CultureInfo locale = CultureInfo.CurrentCulture;
            // A clone is needed because InvariantCulture itself is read-only. The finally block
            // restores the locale even if a frame throws, so later tests see the usual culture.
            CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ",";
            try
            {
                loader.Frames(6);
            }
            finally
            {
                CultureInfo.CurrentCulture = locale;
            }
            // These are the readings at the defaults after six frames; the tachometer reads 900
            // and lights 3 segments.
            Assert.Equal(new[] { "12.6v", "14.7", "0 KM/H", "1000 km", "14:30" }, Texts);
            Assert.Equal(("900", 3), (dash.tachometer.textDisplays[0].text, Lit(dash.tachometer)));
            Assert.All(Lights, light => Assert.Equal("off", light.material.name));
            // One unpowered frame must blank all five texts and drop the tachometer to zero.
            Fsm(Electrics).FindFsmBool("ElectricsOK").Value = false;
            loader.Frames(1);
            Assert.All(Texts, text => Assert.Equal("", text));
            Assert.Equal(0f, dash.tachometer.value);
        }

        [Fact]
        public void PadsTheDecimalAndConvertsAndCapsTheUnits()
        {
            Fsm(Electrics).FindFsmFloat("Volts").Value = 11.8f;
            Fsm(Car + "/CarSimulation/Engine/Fuel", 1).FindFsmFloat("AirFuelMixture").Value = 14f;
            Drivetrain.differentialSpeed = 300f;
            loader.Frames(1);
            // 11.8 volts reads 12.0v and a mixture of 14 reads 14.0. A differential speed of 300
            // is capped at 250 km/h.
            Assert.Equal(new[] { "12.0v", "14.0", "250 KM/H" }, Texts.Take(3));
            Digidash.whichUnits.ChangeValue(1);
            loader.Frames(1);
            // With miles chosen, the capped 250 km/h reads 155, since 250 × 0.621 is about 155.3.
            Assert.Equal("155 MPH", dash.speedo.text);
            Drivetrain.differentialSpeed = 100f;
            loader.Frames(1);
            // 100 km/h converts to 62 MPH.
            Assert.Equal(new[] { "62 MPH", "622 mi" }, new[] { dash.speedo.text, dash.odometer.text });
        }

        [Fact]
        public void EachWarningLightsAtItsThreshold()
        {
            // Oil pressure 1.5, charging 0.02, fuel 10, coolant 105 and choke 0.1 are each
            // expected to light their warning.
            Fsm(Car + "/CarSimulation/Engine/Oil", 1).FindFsmFloat("OilPressureBar").Value = 1.5f;
            Fsm(Electrics).FindFsmFloat("Charging").Value = 0.02f;
            Fsm(Electrics).FindFsmFloat("FuelLevel").Value = 10f;
            Fsm(Car + "/CarSimulation/Car/Cooling").FindFsmFloat("CoolantTemp").Value = 105f;
            Fsm(Car + "/Dashboard/dashboard meters/Knobs/ButtonsDash/Choke", 1).FindFsmFloat("ChokeLevel").Value = 0.1f;
            foreach (string light in new[] { "Indicators/Left", "Indicators/Right", "BeamsLong", "BeamsShort" })
            {
                // Activating these four children of PowerON must light both indicators and both
                // beams.
                GameObject.Find(Car + "/Electricity/PowerON").transform.Find(light).gameObject.SetActive(true);
            }
            loader.Frames(1);
            Assert.All(Lights.Where(light => light != dash.checkEngine), light => Assert.Equal("on", light.material.name));
            // The check engine light stays off because its readings are untouched.
            Assert.Equal("off", dash.checkEngine.material.name);
            // Without the tank wiring the fuel light is on and the bar reads empty.
            Fsm(Electrics).FindFsmFloat("FuelLevel").Value = 30f;
            Fsm("Database/DatabaseWiring/WiringFueltank").FindFsmBool("Installed").Value = false;
            loader.Frames(1);
            Assert.Equal(("on", 0f), (dash.fuel.material.name, dash.fuelGauge.value));
        }

        [Fact]
        public void TheCheckEngineLightLatchesAboveTwoHundredRpmUntilTheScreenBlanks()
        {
            // A spark multiplier of 0.9 lights the check engine light.
            FsmFloat spark = Fsm(Car + "/CarSimulation/Engine/Combustion").FindFsmFloat("SparkTimingMultiplier");
            spark.Value = 0.9f;
            Drivetrain.rpm = 150f;
            loader.Frames(1);
            // At 150 rpm the light is on but not latched. A frame at 900 rpm latches it, so it
            // stays on after the spark returns to 1.
            Assert.Equal((false, "on"), (dash.engineCheckLight, dash.checkEngine.material.name));
            Drivetrain.rpm = 900f;
            loader.Frames(1);
            spark.Value = 1f;
            loader.Frames(1);
            Assert.Equal((true, "on"), (dash.engineCheckLight, dash.checkEngine.material.name));
            FsmBool electrics = Fsm(Electrics).FindFsmBool("ElectricsOK");
            electrics.Value = false;
            loader.Frames(1);
            electrics.Value = true;
            loader.Frames(1);
            // One frame without power and then one with power clear both the latch and the light.
            Assert.Equal((false, "off"), (dash.engineCheckLight, dash.checkEngine.material.name));
        }

        [Fact]
        public void TextBarsAndScreenDimWithTheVoltage()
        {
            Material screen = dash.transform.Find("dashboard_meters").GetComponent<Renderer>().materials[2];
            loader.Frames(1);
            // At the default voltage, the text colour, the bar gauge's on emission and the screen
            // emission share one red level, 2.475.
            Assert.Equal(2.475f, dash.speedo.color.r, 3);
            Assert.Equal(2.475f, dash.tachometer.onMatt.GetColor("_EmissionColor").r, 3);
            Assert.Equal(2.475f, screen.GetColor("_EmissionColor").r, 3);
            Fsm(Electrics).FindFsmFloat("Volts").Value = 9.8f;
            loader.Frames(1);
            // At 9.8 volts the text and the screen go fully dark.
            Assert.Equal(0f, dash.clock.color.r);
            Assert.Equal(0f, screen.GetColor("_EmissionColor").r);
        }

        [Fact]
        public void TheClockWrapsTheHourCarriesTheMinutesAndBlinks()
        {
            loader.Frames(3);
            // The separators blink: three frames in they are hidden, and four frames later they
            // show.
            Assert.Equal("1430", dash.clockThing.TimeString);
            loader.Frames(4);
            Assert.Equal("14:30", dash.clockThing.TimeString);
            FsmVariables sun = Fsm("MAP/SUN/Pivot/SUN");
            sun.FindFsmInt("Time").Value = 24;
            sun.FindFsmFloat("Minutes").Value = 61.25f;
            dash.clockThing.showSeconds = true;
            loader.Frames(6);
            // Hour 24 wraps to 0, and the 61.25 minutes carry: 61 minutes are 1 hour 1 minute and
            // 0.25 minute is 15 seconds. With seconds shown and the separators hidden, this gives
            // 01 01 15.
            Assert.Equal("01 01 15", dash.clockThing.TimeString);
            sun.FindFsmInt("Time").Value = 23;
            loader.Frames(6);
            // From hour 23, the carried hour reaches 24 and wraps to 00.
            Assert.Equal("00:01:15", dash.clockThing.TimeString);
        }

        [Fact]
        public void TheBarGaugeLightsItsSegmentsAndShowsTheValueCappedInTens()
        {
            Drivetrain.rpm = 3456f;
            loader.Frames(2);
            // 3456 rpm shows rounded to 3460 and lights 13 of the 40 segments.
            Assert.Equal(("3460", 13), (dash.tachometer.textDisplays[0].text, Lit(dash.tachometer)));
            Drivetrain.rpm = 12000f;
            loader.Frames(2);
            // 12000 rpm is capped at 9500 in the text and fills all 40 segments.
            Assert.Equal(("9500", 40), (dash.tachometer.textDisplays[0].text, Lit(dash.tachometer)));
            Drivetrain.rpm = 250f;
            loader.Frames(2);
            // At 250 rpm the text is blank while one segment stays lit.
            Assert.Equal(("", 1), (dash.tachometer.textDisplays[0].text, Lit(dash.tachometer)));
        }
    }
}
