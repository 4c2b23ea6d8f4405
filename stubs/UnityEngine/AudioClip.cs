// Stand-in for the Unity engine (UnityEngine.AudioClip): samples in memory, plays nothing.
using System;
using System.Buffers.Binary;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		// Interleaved samples; null for a silent clip.
		float[] data;

		AudioClip() {
		}

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		/// <summary>
		/// This stub ignores stream, unlike Unity, where passing true makes a streamed clip. The
		/// clip holds no samples here, so Sample returns 0 for every frame.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}

		// Reads an 8- or 16-bit PCM WAV file; anything else logs an error and gives null.
		public static AudioClip FromWav(string name, byte[] bytes) {
			int format = 0, channels = 0, rate = 0, bits = 0, dataStart = -1, dataLength = 0;
			if (bytes != null && bytes.Length >= 12 && Tag(bytes, 0) == "RIFF" && Tag(bytes, 8) == "WAVE") {
				int pos = 12;
				while (pos + 8 <= bytes.Length) {
					string id = Tag(bytes, pos);
					int size = BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(pos + 4));
					pos += 8;
					if (size < 0 || size > bytes.Length - pos) {
						size = bytes.Length - pos;
					}
					if (id == "fmt " && size >= 16) {
						format = BinaryPrimitives.ReadUInt16LittleEndian(bytes.AsSpan(pos));
						channels = BinaryPrimitives.ReadUInt16LittleEndian(bytes.AsSpan(pos + 2));
						rate = BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(pos + 4));
						bits = BinaryPrimitives.ReadUInt16LittleEndian(bytes.AsSpan(pos + 14));
						if (format == 0xFFFE && size >= 26) {
							format = BinaryPrimitives.ReadUInt16LittleEndian(bytes.AsSpan(pos + 24));
						}
					}
					else if (id == "data") {
						dataStart = pos;
						dataLength = size;
					}
					pos += size + (size & 1);
				}
			}
			if (format != 1 || (bits != 8 && bits != 16) || channels < 1 || rate < 1 || dataStart < 0) {
				Debug.LogError("AudioClip " + name + ": not an 8- or 16-bit PCM WAV file");
				return null;
			}
			int frames = dataLength / (bits / 8 * channels);
			float[] data = new float[frames * channels];
			for (int i = 0; i < data.Length; i++) {
				data[i] = bits == 8
					? (bytes[dataStart + i] - 128) / 128f
					: BinaryPrimitives.ReadInt16LittleEndian(bytes.AsSpan(dataStart + 2 * i)) / 32768f;
			}
			return new AudioClip { name = name, samples = frames, channels = channels, frequency = rate, data = data };
		}

		internal float Sample(int frame, int channel) {
			if (data == null || frame < 0 || frame >= samples || channel < 0 || channel >= channels) {
				return 0f;
			}
			return data[frame * channels + channel];
		}

		static string Tag(byte[] bytes, int pos) {
			return pos + 4 <= bytes.Length ? System.Text.Encoding.ASCII.GetString(bytes, pos, 4) : "";
		}
	}
}
