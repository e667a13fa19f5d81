/*
 * Shows a value as a row of lit segments plus optional text, refreshing on its own coroutine loop
 * about fps times a second. dashMainHandler sets value and fps, and fps is read again at every
 * wait.
 */
using System.Collections;
using UnityEngine;

namespace SatsumaDigidash
{
    public class materialArrayHandler : MonoBehaviour
    {
        public Renderer[] renderer;
        public Material offMatt;
        public Material onMatt;
        public TextMesh[] textDisplays;
        public float stepDistance = 250f;
        public int valueCap = 9500;
        [Range(0,9500)]
        public float value = 1000;
        public float fps = 6f;

        void OnEnable() => StartCoroutine(displayUpdate());
        IEnumerator displayUpdate()
        {
            yield return new WaitForSeconds(1 / fps);
            for (int i = 0; i < renderer.Length; i++)
            {
                // Segment i lights once value reaches (i + 1) steps: with stepDistance 250, a
                // value of 1000 lights segments 0 to 3.
                renderer[i].material = (value / stepDistance) >= i + 1 ? onMatt : offMatt;
            }
            if (textDisplays.Length > 0)
            {
                for (int i = 0; i < textDisplays.Length; i++)
                {
                    // Text appears only above one step. The capped value is divided by 10, rounded
                    // and given a trailing 0, so 3456 shows 3460.
                    textDisplays[i].text = value > stepDistance ? string.Format("{0}0", Mathf.Round(Mathf.Clamp(value, 0, valueCap) / 10)) : "";
                }
            }
            StartCoroutine(displayUpdate());
        }
    }
}
