/*
 * Builds a Texture2D once from a static grid of colour strings and caches it; width, height and cs
 * must be assigned before Texture is first read.
 */
using UnityEngine;

namespace fenteLix.Unity.Util {
	public partial class Logo {
		protected static Texture2D _texture;
		
		public static Texture2D Texture {
			get {
				// Later changes to width, height or cs have no effect once the texture is cached.
				if (_texture == null) {
					_texture = new Texture2D(width, height);
					_texture.SetPixels(CreateColors());
					_texture.Apply();
				}
				return _texture;
			}
		}
    	protected static int width;
		protected static int height;
		protected static string[,] cs;
	    	
		protected static Color[] CreateColors () {
			Color[] colors = new Color[width * height];
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					// cs is indexed as [row, column] and copied row by row to match SetPixels,
					// which fills from the bottom row upward, so row 0 of cs becomes the bottom of
					// the image.
					colors[x + (y * width)] = ColorFromString(cs[y, x]);
				}
			}
			return colors;
		}
		
		/// <summary>
		/// Reads eight hex digits as RRGGBBAA, scaling each pair to 0..1; for example, FF800040
		/// gives (1, 0.502, 0, 0.251).
		/// </summary>
		protected static Color ColorFromString (string s) {
			return new Color(System.Convert.ToInt32(s.Substring(0, 2), 16) / 255f, System.Convert.ToInt32(s.Substring(2, 2), 16) / 255f, System.Convert.ToInt32(s.Substring(4, 2), 16) / 255f, System.Convert.ToInt32(s.Substring(6, 2), 16) / 255f);
		}
	}
}
