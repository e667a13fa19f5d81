using UnityEngine;

namespace vuMeters
{
	/// <summary>
	/// Put on an object with an AudioSource (a radio channel, a cassette or CD player). Each frame
	/// it keeps the level of the source's left and right output in dB.
	/// </summary>
	public class SoundDbValue : MonoBehaviour
	{
		/// <summary>
		/// What a silent or stopped source reads.
		/// </summary>
		public const float floor = -80f;
		public float left = floor, right = floor;
		AudioSource source;
		float[] samples = new float[256];

		void Start(){
			source = GetComponent<AudioSource>();
		}

		void Update(){
			left = Level(0);
			right = Level(1);
		}

		float Level(int channel){
			source.GetOutputData(samples, channel);
			float sum = 0f;
			for(int i = 0; i < samples.Length; i++){
				sum += samples[i] * samples[i];
			}
			float rms = Mathf.Sqrt(sum / samples.Length);
			// The output includes the source's volume, so it is taken out when the volume should
			// not count.
			if(!(bool)VuMeters.vu_affectVol.GetValue() && source.volume > 0f){
				rms /= source.volume;
			}
			return rms > 0f ? Mathf.Max(20f * Mathf.Log10(rms), floor) : floor;
		}
	}
}
