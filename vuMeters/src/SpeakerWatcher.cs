using UnityEngine;

namespace vuMeters
{
	/// <summary>
	/// Put on a speaker. Its level, left and right, is the loudest of the SoundDbValue below it
	/// (its cassette and CD players) and of the radio channel that RadioFollower hands it.
	/// </summary>
	public class SpeakerWatcher : MonoBehaviour
	{
		public float left = SoundDbValue.floor, right = SoundDbValue.floor;
		public SoundDbValue radio;

		void Update(){
			left = SoundDbValue.floor;
			right = SoundDbValue.floor;
			foreach(SoundDbValue player in GetComponentsInChildren<SoundDbValue>()){
				Take(player);
			}
			if(radio != null){
				Take(radio);
			}
		}

		void Take(SoundDbValue source){
			left = Mathf.Max(left, source.left);
			right = Mathf.Max(right, source.right);
		}
	}
}
