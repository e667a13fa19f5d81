using UnityEngine;

namespace vuMeters
{
	/// <summary>
	/// A meter that mounts on a VUTrigger. While mounted it lights the LEDs below its face (child
	/// 0) from the trigger's SpeakerWatcher: a stereo meter's first half shows the left channel
	/// and the second half the right, a mono meter the louder of the two.
	/// </summary>
	public class VuMeter : MonoBehaviour
	{
		public VUtype VUtype;
		/// <summary>
		/// 0 lights every LED up to the level, 1 only the top one.
		/// </summary>
		public byte currentMode;
		public VUTrigger trigger;
		// The level that lights no LED and the one that lights them all.
		const float minDb = -40f, maxDb = 0f;
		// How far away the player can switch the mode.
		const float reach = 1f;
		Renderer[] leds;

		void Start(){
			Transform face = transform.GetChild(0);
			leds = new Renderer[face.childCount];
			for(int i = 0; i < leds.Length; i++){
				leds[i] = face.GetChild(i).GetComponent<Renderer>();
			}
		}

		public void SwitchMode(byte mode){
			currentMode = mode;
		}

		/// <summary>
		/// Attaching takes the VUTrigger the meter is parented under and puts the meter on its
		/// origin. byPlayer is true when the player mounts it and false when LoadSave restores it.
		/// </summary>
		public void Attach(bool attach, bool byPlayer){
			trigger = attach ? transform.parent.GetComponent<VUTrigger>() : null;
			if(attach){
				transform.localPosition = Vector3.zero;
				transform.localEulerAngles = Vector3.zero;
			}
		}

		void Update(){
			// A meter taken off its mount point is detached.
			if(trigger != null && transform.parent != trigger.transform){
				Attach(false, true);
			}
			// The use key switches the mode of the meter that the player looks at.
			RaycastHit hit;
			if(Input.GetKeyDown(KeyCode.F) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, reach) && hit.collider.gameObject == gameObject){
				SwitchMode((byte)((currentMode + 1) % 2));
			}
			if(trigger == null){
				return;
			}
			if(VUtype == VUtype.VULedStereo){
				Show(0, leds.Length / 2, trigger.sw.left);
				Show(leds.Length / 2, leds.Length, trigger.sw.right);
			}else{
				Show(0, leds.Length, Mathf.Max(trigger.sw.left, trigger.sw.right));
			}
		}

		void Show(int from, int to, float db){
			int lit = Mathf.RoundToInt(Mathf.Clamp01((db - minDb) / (maxDb - minDb)) * (to - from));
			for(int i = from; i < to; i++){
				leds[i].enabled = currentMode == 0 ? i - from < lit : i - from == lit - 1;
			}
		}
	}
}
