/*
 * Builds a clock string from the game's sun FSM, which holds the hour as an int and the minute as
 * a float whose fractional part is the seconds. FixedUpdate rebuilds TimeString with a colon that
 * blinks about once a second, and dashMainHandler copies that string to its clock display.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace SatsumaDigidash
{
    public class DigitalClock : MonoBehaviour
    {
        public FsmInt hours;
        private float timer;
        public FsmFloat minutes;

        /// <summary>
        /// A stored hour of 24 wraps to 0. A minute value of 60 or more moves the display on one
        /// hour, wrapping 23 to 0, which pairs with RealMinutes subtracting 60.
        /// </summary>
        public int RealHours
        {
            get
            {
                int hour = hours.Value;
                if (hour >= 24)
                {
                    hour = 0;
                }
                if (minutes.Value >= 60)
                {
                    hour = (hour + 1) % 24;
                }
                return hour;
            }
        }

        public int RealMinutes
        {
            get
            {
                int min = (int)minutes.Value;
                if (min >= 60)
                    min -= 60;
                return min;
            }
        }

        public int Seconds
        {
            get
            {
                // The fractional part of the minute, scaled to seconds and truncated: a minute
                // value of 12.75 gives 0.75 × 60 = 45.
                return (int)((minutes.Value - Mathf.Floor(minutes.Value)) * 60);
            }
        }

        public string TimeString { get; private set; }
        public bool showSeconds;
        string colon;
        bool isColon;
        public TextMesh textMesh;
        void Start()
        {
            PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(GameObject.Find("MAP/SUN/Pivot/SUN"), "Color");
            hours = fsm.FsmVariables.GetFsmInt("Time");
            minutes = fsm.FsmVariables.GetFsmFloat("Minutes");
            textMesh = gameObject.GetComponent<TextMesh>();
        }

        void FixedUpdate()
        {
            // In FixedUpdate Time.deltaTime returns the fixed step, so the timer counts game time.
            // Past 0.5 s it flips the separator and restarts, so the colon shows half a second and
            // hides half a second. Until the first flip, colon is null, which string concatenation
            // treats as empty.
            timer += Time.deltaTime;
            if (timer > 0.5f)
            {
                isColon = !isColon;
                colon = isColon ? ":" : " ";
                timer = 0;
            }

            TimeString = RealHours.ToString("D2") + colon + RealMinutes.ToString("D2");

            if (showSeconds)
                TimeString += colon + Seconds.ToString("D2");
        }
    }
}
