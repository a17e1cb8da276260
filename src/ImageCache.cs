using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A downloaded player image and when it was stored (saved to disk with ES2).</summary>
[Serializable]
public class ImageCache
{
	public DateTime dateStored;
	public Sprite sprite;

	public static void AddImageToCache(string url, DateTime dateStored, Sprite sprite, Dictionary<string, ImageCache> cache)
	{
		cache.Add(url, new ImageCache { dateStored = dateStored, sprite = sprite });
	}

	public static void UpdateImageCache(string url, DateTime dateStored, Sprite sprite, Dictionary<string, ImageCache> cache)
	{
		cache[url] = new ImageCache { dateStored = dateStored, sprite = sprite };
	}
}
