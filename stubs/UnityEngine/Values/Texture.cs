// Stand-in for the Unity engine (UnityEngine): Texture and Texture2D, plain holders of size and pixels; nothing is drawn.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Color[] GetPixels()
		{
			if (pixels == null)
			{
				pixels = new Color[width * height];
				for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
			}
			return (Color[])pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != width * height) throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture");
			pixels = (Color[])colors.Clone();
		}

		public void Apply() { }
	}
}
