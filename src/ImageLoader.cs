/*
 * Loads images by URL through ServerManager and keeps each texture in a static dictionary, so
 * repeated requests call back at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImageLoader {

	public delegate void Callback (Texture2D texture);

	#region cache image texture system
	static Dictionary<string, Texture2D> cachedImages = new Dictionary<string, Texture2D>();

	public static void LoadImage (string imgUrl, Callback callback) {
		if (cachedImages.ContainsKey (imgUrl)) {
			callback(cachedImages[imgUrl]);
		} else {
			ServerManager.Instance.DoGet (imgUrl, new Communicator.Callback (
				delegate (WWW www) {
					ImageLoaded (www, imgUrl, callback);
				}
			));
		}
	}

	/// <summary>
	/// On a download error the callback never runs and nothing is cached. The ContainsKey check
	/// stops two overlapping requests for one URL from both adding it.
	/// </summary>
	static void ImageLoaded (WWW www, string imgUrl, Callback callback) {
		if (www.error == null) {
			callback (www.texture);
			if (!cachedImages.ContainsKey(imgUrl)) {
				cachedImages.Add (imgUrl, www.texture);
			}
		}
	}
	#endregion
}
