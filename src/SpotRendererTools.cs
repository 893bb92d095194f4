/*
 * Builds composite sprites for auto spots and caches them by a caller-supplied key.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpotRendererTools {

	private static Dictionary<ulong, Sprite> _GenerateAutoSpriteCache = new Dictionary<ulong, Sprite>();
	public const ulong HASH_PLANETS = 1;
	public const ulong HASH_SPORTS = 2;
	/// <summary>
	/// Splits the first sprite's rectangle into equal angular sectors around its center and fills
	/// each sector from the matching sprite, so three sprites give 120-degree slices. The angle
	/// runs from 0 to 2π, and the clamp keeps the exact 2π edge on the last sprite. Results stay
	/// cached for the lifetime of the process, and GetPixel requires readable source textures.
	/// </summary>
	public static Sprite GenerateAutoSprite(ulong hash, List<Sprite> sprites) {
		if (sprites.Count == 0) {
			return null;
		}
		if (_GenerateAutoSpriteCache.ContainsKey(hash)) {
			Debug.Log("Hit cache for " + hash);
			return _GenerateAutoSpriteCache[hash];
		}
		var width  = Mathf.FloorToInt(sprites[0].textureRect.width );
		var height = Mathf.FloorToInt(sprites[0].textureRect.height);
		var tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
		var sectorSize = 2 * Mathf.PI / sprites.Count;

		for (int i = 0; i < width; ++i)
		{
			for (int j = 0; j < height; ++j)
			{
				var alpha = Mathf.Atan2(i - width / 2, j - height / 2) + Mathf.PI;
				var spriteIndex = Mathf.FloorToInt(alpha / sectorSize);
				spriteIndex = Mathf.Clamp(spriteIndex, 0, sprites.Count - 1);
				int x = Mathf.FloorToInt(sprites[spriteIndex].textureRect.x + i);
				int y = Mathf.FloorToInt(sprites[spriteIndex].textureRect.y + j);
				tex.SetPixel(i, j, sprites[spriteIndex].texture.GetPixel(x, y));
			}
		}
		tex.Apply();

		var result = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f), sprites[0].pixelsPerUnit);
		_GenerateAutoSpriteCache.Add(hash, result);
		return result;
	}
}
