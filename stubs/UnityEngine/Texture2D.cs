// Stand-in for the Unity engine (UnityEngine.Texture2D): size only, no pixels.
using System;
using System.Buffers.Binary;

namespace UnityEngine {
	public sealed class Texture2D : Texture {
		int m_width;
		int m_height;
		bool mipChain;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) {
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
			m_width = width;
			m_height = height;
			this.mipChain = mipChain;
		}

		public override int width { get { return m_width; } }
		public override int height { get { return m_height; } }

		public int mipmapCount {
			get {
				if (!mipChain) {
					return 1;
				}
				int count = 1;
				for (int size = Math.Max(m_width, m_height); size > 1; size >>= 1) {
					count++;
				}
				return count;
			}
		}

		// Takes the size from a PNG's IHDR chunk; anything else is refused and leaves the texture as it was.
		public bool LoadImage(byte[] data) {
			byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24) {
				return false;
			}
			for (int i = 0; i < signature.Length; i++) {
				if (data[i] != signature[i]) {
					return false;
				}
			}
			if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') {
				return false;
			}
			m_width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
			m_height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
			return true;
		}
	}
}
