using UnityEngine;

namespace vuMeters
{
	/// <summary>
	/// Put on RadioChannels. The game moves a playing channel to the speaker of the radio that
	/// plays it, so each frame every channel goes to the watcher nearest to it, within a unit.
	/// </summary>
	public class RadioFollower : MonoBehaviour
	{
		public SpeakerWatcher[] speakerWatchers;

		void Update(){
			foreach(SpeakerWatcher sw in speakerWatchers){
				sw.radio = null;
			}
			foreach(SoundDbValue channel in GetComponentsInChildren<SoundDbValue>()){
				SpeakerWatcher nearest = null;
				float distance = 1f;
				foreach(SpeakerWatcher sw in speakerWatchers){
					float away = Vector3.Distance(sw.transform.position, channel.transform.position);
					if(away <= distance){
						distance = away;
						nearest = sw;
					}
				}
				if(nearest != null){
					nearest.radio = channel;
				}
			}
		}
	}
}
