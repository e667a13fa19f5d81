/*
 * Drives the replacement dashboard from the car simulation's PlayMaker variables. Start looks up
 * those variables and the indicator and beam objects once. OnEnable then starts dashUpdate, which
 * on each pass checks that the dash has fitting, wiring and power. If so, it writes voltage,
 * air-fuel ratio, speed, distance and clock text, feeds the four segment gauges, switches lamps
 * between onMatt and offMatt, and dims everything with system voltage. When the dash loses power
 * or fitting, one pass blanks it, and later passes do nothing until power returns.
 */
using System;
using System.Collections;
using System.Globalization;
using HutongGames.PlayMaker;
using UnityEngine;

namespace SatsumaDigidash
{
    public class dashMainHandler : MonoBehaviour
    {
        public Renderer leftSig;
        public Renderer rightSig;

        public Renderer oilPres;
        public Renderer chargeWarn;
        public Renderer lowBeam;
        public Renderer highBeam;
        public Renderer choke;
        public Renderer checkEngine;
        public Renderer overheat;
        public Renderer fuel;

        public TextMesh chargeVolts;
        public TextMesh AFR;
        public TextMesh speedo;
        public TextMesh odometer;
        public TextMesh clock;

        public DigitalClock clockThing;

        public materialArrayHandler tachometer;
        public materialArrayHandler temperatureGauge;
        public materialArrayHandler fuelGauge;
        public materialArrayHandler oilPressGauge;

        FsmFloat oilPressure,waterTemp,voltage,charging,fuelLvl,fuelMix,chokeFloat,sparkMult;
        FsmInt kilometres;
        FsmBool electricsOn, wiring1, wiring2,fuelTankWiring,dashFit,dashBolt;
        FsmInt cylsFiring;
        FsmBool combustionOK, powertrainOK, fuelOK;
        GameObject engine;
        FsmInt lightSwitch;
        Drivetrain drivetrain;
        GameObject SATS;
        GameObject sigL,sigR,satsLow,satsHigh;

        /// <summary>
        /// Set by SatsumaDigidash.setUnits; false switches speed and distance to miles.
        /// </summary>
        public bool metric = true;
        /// <summary>
        /// Passes per second for dashUpdate, also pushed to the four gauges as their fps in Start.
        /// </summary>
        public float frames = 16f;
        public bool dashFunctional;
        /// <summary>
        /// Latches: once the fault checks set it, it stays on until the dash loses power and the
        /// blanking branch clears it.
        /// </summary>
        public bool engineCheckLight;
        public Material offMatt;
        public Material onMatt;
        Color dashRed = new Color(1f, 0.167f, 0f);
        float lightintense;
        /// <summary>
        /// True once the powered-off state has been applied, so blanking runs once per outage.
        /// </summary>
        bool screenOff;
        void Start()
        {
            // The car is found by its scene name. The fields keep the FSM variable objects
            // themselves, so each pass reads current values. Where GetComponents is indexed, the
            // variable sits on the first or second FSM of that object, which depends on component
            // order.
            SATS = GameObject.Find("SATSUMA(557kg, 248)");
            drivetrain = SATS.GetComponent<Drivetrain>();
            oilPressure = SATS.transform.Find("CarSimulation/Engine/Oil").GetComponents<PlayMakerFSM>()[1].FsmVariables.FindFsmFloat("OilPressureBar");
            waterTemp = SATS.transform.Find("CarSimulation/Car/Cooling").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmFloat("CoolantTemp");
            voltage = SATS.transform.Find("CarSimulation/Car/Electrics").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmFloat("Volts");
            charging = SATS.transform.Find("CarSimulation/Car/Electrics").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmFloat("Charging");
            fuelLvl = SATS.transform.Find("CarSimulation/Car/Electrics").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmFloat("FuelLevel");
            fuelMix = SATS.transform.Find("CarSimulation/Engine/Fuel").GetComponents<PlayMakerFSM>()[1].FsmVariables.FindFsmFloat("AirFuelMixture");
            // transform.parent is the stock dashboard, because ApplyDashboard parents the prefab
            // root carrying this handler to it. That is why choke, light switch and odometer come
            // from the stock knobs and gauges.
            chokeFloat = transform.parent.Find("Knobs/ButtonsDash/Choke").GetComponents<PlayMakerFSM>()[1].FsmVariables.FindFsmFloat("ChokeLevel");
            sparkMult = SATS.transform.Find("CarSimulation/Engine/Combustion").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmFloat("SparkTimingMultiplier");
            electricsOn = SATS.transform.Find("CarSimulation/Car/Electrics").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmBool("ElectricsOK");
            dashFit = GameObject.Find("Database/DatabaseMechanics/DashboardMeters").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmBool("Installed");
            dashBolt = GameObject.Find("Database/DatabaseMechanics/DashboardMeters").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmBool("Bolted");
            wiring1 = GameObject.Find("Database/DatabaseWiring/WiringDash1").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmBool("Installed");
            wiring2 = GameObject.Find("Database/DatabaseWiring/WiringDash2").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmBool("Installed");
            fuelTankWiring = GameObject.Find("Database/DatabaseWiring/WiringFueltank").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmBool("Installed");
            combustionOK = SATS.transform.Find("CarSimulation/Engine/Combustion").GetComponents<PlayMakerFSM>()[0].FsmVariables.FindFsmBool("CombustionOK");
            powertrainOK = SATS.transform.Find("CarSimulation/Engine/Combustion").GetComponents<PlayMakerFSM>()[1].FsmVariables.FindFsmBool("PowertrainOK");
            fuelOK = SATS.transform.Find("CarSimulation/Engine/Fuel").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmBool("FuelOK");
            engine = SATS.transform.Find("CarSimulation/Engine").gameObject;
            lightSwitch = transform.parent.Find("Knobs/ButtonsDash/LightModes").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmInt("Selection");
            kilometres = transform.parent.Find("Gauges/Odometer").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmInt("OdometerReading");
            cylsFiring = SATS.transform.Find("CarSimulation/Engine/Combustion").GetComponents<PlayMakerFSM>()[0].FsmVariables.FindFsmInt("Power");
            sigL = SATS.transform.Find("Electricity/PowerON/Indicators/Left").gameObject;
            sigR = SATS.transform.Find("Electricity/PowerON/Indicators/Right").gameObject;
            satsHigh = SATS.transform.Find("Electricity/PowerON/BeamsLong").gameObject;
            satsLow = SATS.transform.Find("Electricity/PowerON/BeamsShort").gameObject;
            tachometer.fps = frames;
            oilPressGauge.fps = frames;
            temperatureGauge.fps = frames;
            fuelGauge.fps = frames;
        }
        /// <summary>
        /// OnEnable runs before Start, but the coroutine waits before its first read, so Start's
        /// lookups are in place by then.
        /// </summary>
        void OnEnable() => StartCoroutine(dashUpdate());
        IEnumerator dashUpdate()
        {
            yield return new WaitForSeconds(1/frames);
            // The dash works only with the dashboard installed and bolted, both dash harnesses
            // installed and the electrics OK. Any one of these being false sends the pass to the
            // blanking branch.
            dashFunctional = dashFit.Value && dashBolt.Value && wiring1.Value && wiring2.Value && electricsOn.Value;
            if (dashFunctional)
            {
                screenOff = false;

                // Math.Round drops a trailing zero, so 12.0 would print as "12v". The ".0" is
                // appended so the width stays fixed: 11.96 becomes "12.0v", and 12.34 becomes
                // "12.3v". The invariant culture keeps the dot in any locale.
                chargeVolts.text = string.Format(CultureInfo.InvariantCulture, "{0}v", Math.Round(voltage.Value + charging.Value,1)).Contains(".") ? string.Format(CultureInfo.InvariantCulture, "{0}v", Math.Round(voltage.Value + charging.Value, 1)) : string.Format(CultureInfo.InvariantCulture, "{0}.0v", Math.Round(voltage.Value + charging.Value, 1));

                clock.text = clockThing.TimeString;
                // Uses the same fixed one-decimal pattern as the voltage: 14.7 prints as 14.7 and
                // 13 as 13.0.
                AFR.text = string.Format(CultureInfo.InvariantCulture, "{0}", Math.Round(fuelMix.Value,1)).Contains(".") ? string.Format(CultureInfo.InvariantCulture, "{0}", Math.Round(fuelMix.Value, 1)) : string.Format(CultureInfo.InvariantCulture, "{0}.0", Math.Round(fuelMix.Value, 1));
                // Speed is rounded and capped at 250 km/h or 155 mph. A differential speed of 100
                // shows 100 KM/H, or 100 / 1.609 = 62.15, rounded to 62 MPH.
                speedo.text = metric ? string.Format("{0} KM/H", Mathf.Clamp(Mathf.Round(drivetrain.differentialSpeed), 0, 250))
                               : string.Format("{0} MPH", Mathf.Clamp(Mathf.Round(drivetrain.differentialSpeed/1.609f), 0, 155));
                // The reading is whole kilometres; in miles it is divided by 1.609 and rounded, so
                // 1000 km shows 622 mi.
                odometer.text = metric ? string.Format("{0} km", kilometres.Value) : string.Format("{0} mi", Mathf.Round(kilometres.Value/1.609f));

                tachometer.value = drivetrain.rpm;
                oilPressGauge.value = oilPressure.Value;
                temperatureGauge.value = waterTemp.Value;
                // An unwired fuel tank reads as empty, and the fuel lamp below also lights for it.
                fuelGauge.value = fuelTankWiring.Value ? fuelLvl.Value : 0f;
                // Brightness follows system voltage: 12.6 V gives 12.6 − 10.125 = 2.475. From
                // 12.625 V up it is capped at 2.5, and at 10.125 V or less it is 0.
                lightintense = Mathf.Clamp((voltage.Value + charging.Value) - 10.125f,0f,2.5f);
                if (engine.activeInHierarchy)
                {
                    // Fault checks run only with the engine object active and above 200 rpm. Any
                    // one of them sets the latched lamp, for example a firing count other than 4,
                    // a spark multiplier under 0.933, a mixture at or below 12.6 with no choke, or
                    // 10000 rpm or more.
                    if(drivetrain.rpm > 200f)
                    {
                        if (cylsFiring.Value != 4 || !combustionOK.Value || fuelOK.Value == false || drivetrain.powerMultiplier > 1f ||
                        powertrainOK.Value == false || sparkMult.Value < 0.933f ||
                        (fuelMix.Value <= 12.6f && chokeFloat.Value == 0f) || drivetrain.rpm >= 10000f || drivetrain.engineFrictionFactor > 0.3f)
                            engineCheckLight = true;
                    }
                }

                // Lamp thresholds: oil pressure at or under 1.5, charging under 0.03, fuel at or
                // under 10, coolant at 105 or more. Indicators and beams mirror whether the car's
                // own lamp objects are active.
                oilPres.material = oilPressure.Value <= 1.5f ? onMatt : offMatt;
                chargeWarn.material = charging.Value < 0.03f ? onMatt : offMatt;
                leftSig.material = sigL.activeInHierarchy ? onMatt : offMatt;
                rightSig.material = sigR.activeInHierarchy ? onMatt : offMatt;
                highBeam.material = satsHigh.activeInHierarchy ? onMatt : offMatt;
                lowBeam.material = satsLow.activeInHierarchy ? onMatt : offMatt;
                choke.material = chokeFloat.Value > 0f ? onMatt : offMatt;
                // Below 200 rpm, as with the engine stopped, the check-engine lamp shows even
                // without a fault.
                checkEngine.material = engineCheckLight == true || drivetrain.rpm < 200f ? onMatt : offMatt;
                fuel.material = fuelLvl.Value <= 10f || !fuelTankWiring.Value ? onMatt : offMatt;
                overheat.material = waterTemp.Value >= 105f ? onMatt : offMatt;

                // Multiplying a Color by a float also scales alpha, so at 0 brightness the text is
                // fully transparent, and at 2.5 its components exceed 1.
                chargeVolts.color = dashRed * lightintense;
                AFR.color = dashRed * lightintense;
                speedo.color = dashRed * lightintense;
                odometer.color = dashRed * lightintense;
                clock.color = dashRed * lightintense;
                tachometer.textDisplays[0].color = dashRed * lightintense;

                tachometer.onMatt.SetColor("_EmissionColor", Color.white * lightintense);
                oilPressGauge.onMatt.SetColor("_EmissionColor", Color.white * lightintense);
                temperatureGauge.onMatt.SetColor("_EmissionColor", Color.white * lightintense);
                fuelGauge.onMatt.SetColor("_EmissionColor", Color.white * lightintense);
                
                transform.Find("dashboard_meters").GetComponent<Renderer>().materials[2].SetColor("_EmissionColor", Color.white * lightintense);
            }
            else
            {
                // Blanking empties the texts, sets the listed lamps to offMatt, clears the latch
                // and zeroes the gauges, which makes materialArrayHandler turn every segment off
                // and empty its text.
                if (!screenOff)
                {
                    transform.Find("dashboard_meters").GetComponent<Renderer>().materials[2].SetColor("_EmissionColor", Color.black);
                    chargeVolts.text = "";
                    AFR.text = "";
                    speedo.text = "";
                    odometer.text = "";
                    clock.text = "";
                    engineCheckLight = false;
                    leftSig.material = offMatt;
                    rightSig.material = offMatt;
                    highBeam.material = offMatt;
                    lowBeam.material = offMatt;
                    oilPres.material = offMatt;
                    chargeWarn.material = offMatt;
                    checkEngine.material = offMatt;
                    fuel.material = offMatt;
                    choke.material = offMatt;
                    tachometer.value = 0;
                    oilPressGauge.value = 0;
                    temperatureGauge.value = 0;
                    fuelGauge.value = 0;
                    screenOff = true;
                }
            }
            // Starting a new coroutine at the end of each pass keeps the loop running about frames
            // times a second. Deactivating the object stops the loop, and OnEnable starts a fresh
            // one.
            StartCoroutine(dashUpdate());
        }
    }
}
