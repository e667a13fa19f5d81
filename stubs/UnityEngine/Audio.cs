// Stand-in for UnityEngine's audio: WWW reads a 16-bit PCM WAV file into an AudioClip; an
// AudioSource plays with its time running on with the frames, and keeps its one-shots.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data;
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public int samples { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        /// <summary>Interleaved samples, from offsetSamples on.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        internal float Sample(int index, int channel) => data[index % samples * channels + Math.Min(channel, channels - 1)];
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float time;
        public bool isPlaying { get; private set; }

        /// <summary>Each PlayOneShot, where the host can read it.</summary>
        public readonly List<(AudioClip clip, float volumeScale)> oneShots = new List<(AudioClip, float)>();

        public void Play()
        {
            time = 0f;
            isPlaying = clip != null;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale) => oneShots.Add((clip, volumeScale));

        /// <summary>That channel of the playing clip from its time on, times the volume; zeros when nothing plays.</summary>
        public void GetOutputData(float[] samples, int channel)
        {
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = isPlaying ? clip.Sample((int)(time * clip.frequency) + i, channel) * volume : 0f;
            }
        }

        void Update()
        {
            if (isPlaying)
            {
                time += Time.deltaTime;
                if (time >= clip.length)
                {
                    time %= clip.length;
                    isPlaying = loop;
                }
            }
        }
    }

    public class WWW
    {
        readonly string path;
        readonly byte[] bytes;

        public WWW(string url)
        {
            path = url.Substring("file:///".Length);
            bytes = File.ReadAllBytes(path);
        }

        public bool isDone => true;
        public AudioClip audioClip => GetAudioClip(true);

        /// <summary>The clip of a 16-bit PCM WAV file; any other file fails here.</summary>
        public AudioClip GetAudioClip(bool threeD)
        {
            if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
            {
                throw new InvalidDataException(path + " is not a WAV file");
            }
            int channels = 0, frequency = 0, bits = 0;
            for (int at = 12; at + 8 <= bytes.Length; at += 8 + BitConverter.ToInt32(bytes, at + 4) + (BitConverter.ToInt32(bytes, at + 4) & 1))
            {
                string chunk = Encoding.ASCII.GetString(bytes, at, 4);
                if (chunk == "fmt " && BitConverter.ToInt16(bytes, at + 8) == 1)
                {
                    channels = BitConverter.ToInt16(bytes, at + 10);
                    frequency = BitConverter.ToInt32(bytes, at + 12);
                    bits = BitConverter.ToInt16(bytes, at + 22);
                }
                else if (chunk == "data" && bits == 16 && channels > 0)
                {
                    var data = new float[Math.Min(BitConverter.ToInt32(bytes, at + 4), bytes.Length - at - 8) / 2];
                    for (int i = 0; i < data.Length; i++)
                    {
                        data[i] = BitConverter.ToInt16(bytes, at + 8 + 2 * i) / 32768f;
                    }
                    AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), data.Length / channels, channels, frequency, false);
                    clip.SetData(data, 0);
                    return clip;
                }
            }
            throw new InvalidDataException(path + " holds no 16-bit PCM data");
        }
    }
}
