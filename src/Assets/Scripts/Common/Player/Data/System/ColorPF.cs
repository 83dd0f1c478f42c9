using UnityEngine;

namespace Garmerel.Extension {
	public static class ColorPF {

		/// <summary>
		/// Transforms Color32 into HEX.
		/// </summary>
		/// <returns>The HE.</returns>
		/// <param name="color">Color.</param>
		public static string ToHex(this Color color)
		{
			// Channels are scaled to bytes and alpha is dropped, e.g. (1, 0, 0, 0.5) gives
			// "#FF0000".
			Color32 color32 = color;
			return "#" + color32.r.ToString ("X2") + color32.g.ToString ("X2") + color32.b.ToString ("X2");
		}
	}

}
