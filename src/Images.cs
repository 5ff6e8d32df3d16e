/*
 * Tracks images by a normalised path id, downloads missing ones into the persistent data folder a
 * few at a time, and swaps them into UI Image placeholders. Init must run before any other call,
 * because it creates the registry and queue and hooks OnUpdate to the per-frame update event.
 * OnUpdate starts downloads for the front of the queue. Each ImageInfo then polls its own WWW
 * request every frame, writes the bytes to disk and records the finished download in PlayerPrefs.
 * Replace and LoadImage store callbacks on the ImageInfo, which run once a texture is loaded, and
 * ReplaceImage then adds a RawImage under the placeholder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using com.draritec.lib;

public static class Images {

	/// <summary>
	/// One registered image: where it can load from, its download state, the loaded texture and the
	/// callbacks of a single pending request. Only one OnComplete/OnError pair is held, so a later
	/// request replaces an earlier one.
	/// </summary>
	public class ImageInfo {

		public string id {get; private set;}

		/// <summary>
		/// Kept in PlayerPrefs under the id rather than in a field, so a finished download is
		/// remembered across sessions; the setter saves at once.
		/// </summary>
		public bool isDownloaded {
			get {
				return PlayerPrefs.GetInt ("ImageInfo_isDownloaded_" + id, 0) == 0 ? false : true;
			}

			private set {
				PlayerPrefs.SetInt ("ImageInfo_isDownloaded_" + id, value ? 1 : 0);
				PlayerPrefs.Save ();
			}
		}
		public bool isStreamingAsset {get; private set;}
		public bool isDownloading {get; private set;}
		public bool isMissing {get; private set;}

		public Texture texture {get; set;}
		public object userData {get; set;}

		public string url {get; private set;}
		public bool highPriority {get; private set;}
		public bool delayedDownload {get; private set;}
		public Material material {get; set;}

		private Action<ImageInfo> OnComplete;
		private Action<ImageInfo> OnError;
		private WWW www;

		public bool isAvailable {
			get {
				return isStreamingAsset || isDownloaded;
			}
		}

		/// <summary>
		/// The id is normalised so it matches the registry key. With persistentDataOnly,
		/// availability depends only on whether the file already exists under the persistent data
		/// path, and an absent file marks the image missing so it is never queued. Otherwise the
		/// entry is queued unless it is a streaming asset, is already downloaded, or waits for a
		/// first LoadImage.
		/// </summary>
		public ImageInfo (string id, string url = null, bool persistentDataOnly = false,  bool highPriority = false, bool delayedDownload = false) {
			id = Conform(id);
			
			this.id = id;
			this.url = url;
			this.highPriority = highPriority;
			this.delayedDownload = delayedDownload;

			isDownloading = false;
			isMissing = false;
			
			isStreamingAsset = Build.StreamingAssetExists (id);

			if (persistentDataOnly) {
				if (!File.Exists (Path.Combine (Application.persistentDataPath, id))) {
					isMissing = true;
					isDownloaded = false;
				}
				else {
					isMissing = false;
					isDownloaded = true;
				}
			}

			if (!isStreamingAsset && !isDownloaded && !isMissing && !delayedDownload) {
				AddToLoaderQueue (this);
			}
		}

		/// <summary>
		/// Clears the persisted downloaded flag, removes the entry from the queue, aborts a running
		/// request and frees the texture, so a new ImageInfo for the same id will not see it as
		/// downloaded.
		/// </summary>
		public void Destroy () {
			isDownloaded = false;

			RemoveFromLoaderQueue (this);

			if (!isDownloaded) delayedDownload = true;

			if (isDownloading && www != null) {
				Events.Forget (Events.EVENT_UPDATE, ImagesOnUpdate);
				isDownloading = false;
				www.Dispose ();
				www = null;
			}

			if (texture != null) {
				GameObject.Destroy (texture);
				texture = null;
			}
			isDownloaded = false;
		}

		public void OnDownloadComplete (Action<ImageInfo> action) {
			OnComplete = action;
		}

		/// <summary>
		/// Without a per-image url the request goes to baseURL plus the id. When neither is set,
		/// the image is marked missing and the queue drops it. Progress is polled on every update
		/// event.
		/// </summary>
		public void StartDownload () {
			if (String.IsNullOrEmpty(url) && String.IsNullOrEmpty(baseURL)){
				DevPanel.Log("Images: Cannot download " + id + ": BaseURL is not configured and no alternative URL supplied");
				isMissing = true;
				return;
			}

			if (isDownloading) return;
			if (isMissing) return;

			isDownloading = true;
			string path = baseURL + id;

			if (!String.IsNullOrEmpty(url)) path = url;

			www = new WWW(path);

			Events.Listen (Events.EVENT_UPDATE, ImagesOnUpdate, false);
		}

		/// <summary>
		/// Runs every frame while a request is in flight. Each failure path disposes the request,
		/// marks the image missing so it is not retried, and calls the OnError given to LoadImage,
		/// if any.
		/// </summary>
		private void ImagesOnUpdate () {
			if (!www.isDone) return;

			Events.Forget (Events.EVENT_UPDATE, ImagesOnUpdate);
			
			isDownloading = false;

			if (!String.IsNullOrEmpty(www.error)) {
				DevPanel.Log ("Images: Failed to download " + baseURL + id + ": " + www.error);
				www.Dispose();
				isMissing = true;
				if (OnError != null) OnError(this);
				return;
			}

			string outFile, outFolder;
			try {
				outFile = Path.Combine(Application.persistentDataPath, id);
				outFolder = System.IO.Path.GetDirectoryName(outFile);
			}
			catch (Exception e) {
				DevPanel.Log ("Images: Cannot create path from " + id + " (" + e.Message +")");
				www.Dispose();
				isMissing = true;
				if (OnError != null) OnError(this);
				return;
			}

			// Each read of www.texture makes a new texture, so it is read once and destroyed after the
			// check.
			var downloaded = www.texture;
			// An 8x8 result is treated as bytes that could not be decoded into an image, so
			// nothing is written to disk.
			if (downloaded.width == 8 && downloaded.height == 8) {
				DevPanel.Log ("Images: Cannot decode downloaded file " + baseURL + id);
				UnityEngine.Object.DestroyImmediate(downloaded);
				www.Dispose();
				isMissing = true;
				if (OnError != null) OnError(this);
				return;
			}
			UnityEngine.Object.DestroyImmediate(downloaded);

			try {
				Directory.CreateDirectory (outFolder);
			}
			catch (Exception e) {
				DevPanel.Log ("Images: Failed to create directory " + outFolder + " (" + e.Message + ")");
				www.Dispose();
				isMissing = true;
				if (OnError != null) OnError(this);
				return;
			}

			try {
				File.WriteAllBytes (outFile, www.bytes);
			}
			catch (Exception e) {
				DevPanel.Log ("Images: Failed to save to " + outFile + " (" + e.Message + ")");
				www.Dispose();
				isMissing = true;
				if (OnError != null) OnError(this);
				return;
			}

			www.Dispose();

			isDownloaded = true;

			// A texture is loaded now only if a LoadImage request is waiting; otherwise the file
			// stays on disk until the next LoadImage.
			if (OnComplete != null) {
				Textures.LoadFromPersistentStorage (id, OnLoaded);
			}
		}
	
		/// <summary>
		/// An already loaded texture is handed back at once. For an image not yet available, only
		/// the callbacks are stored, and ImagesOnUpdate uses them after the download. A delayed
		/// image is queued at this point, and a missing one returns without calling either
		/// callback.
		/// </summary>
		public void LoadImage (Action<ImageInfo> OnComplete, Action<ImageInfo> OnError = null) {
			if (texture != null) {
				OnComplete(this);
			}
			else {
				if (!isAvailable) {
					if (isMissing) return;
					if (delayedDownload) {
						AddToLoaderQueue(this);
						delayedDownload = false;
					}

					this.OnComplete = OnComplete;
					this.OnError = OnError;
					return;
				}

				this.OnComplete = OnComplete;
				if (isStreamingAsset) {
					Textures.LoadFromStreamingAssets(id, OnLoaded);
				}

				if (isDownloaded) {
					Textures.LoadFromPersistentStorage(id, OnLoaded);
				}
			}
		}

		public void UnloadImage () {
			if (texture != null) GameObject.Destroy (texture);
			texture = null;
		}

		/// <summary>
		/// Completion callback from Textures. A null texture clears the downloaded flag so the
		/// image stops counting as available. Both callbacks are cleared afterwards, so each
		/// request is answered once.
		/// </summary>
		private void OnLoaded (Texture texture) {
			if (texture == null) {
				isDownloaded = false;
			
				if (OnError != null) OnError(this);
			}
			else {
				this.texture = texture;
				if (OnComplete != null) OnComplete(this);
			}
			OnError = null;
			OnComplete = null;
		}
	}

	/// <summary>
	/// How many entries at the front of the queue may download at the same time.
	/// </summary>
	public static int workers = 3;
	
	private static string baseURL;

	private static Dictionary<string, ImageInfo> assets;

	/// <summary>
	/// Pending downloads in order; high-priority entries are inserted at the front so they fall
	/// within the first workers slots.
	/// </summary>
	private static List<ImageInfo> loadQueue; 

	public static void Init () {
		assets = new Dictionary<string, ImageInfo> ();
		loadQueue = new List<ImageInfo> ();

		Events.Listen (Events.EVENT_UPDATE, OnUpdate, false);
	}

	public static void SetBaseURL (string url) {
		baseURL = url;
	}

	/// <summary>
	/// A duplicate id keeps the first registration; silent only hides the log line.
	/// </summary>
	public static void Register (string id, bool silent = false, string url = null, bool highPriority = false, bool delayedDownload = false) {
		id = Conform (id);
			
		if (id == null) {
			DevPanel.Log("Images.Register: Null ID supplied");
			return;
		}

		if (assets.ContainsKey (id)) {
			if (!silent) DevPanel.Log ("Images.Register: Duplicate ID " + id);
			return;
		}

		var item = new ImageInfo (id, url, false, highPriority, delayedDownload);
		assets.Add(id, item);
	}

	/// <summary>
	/// Turns an id into a relative path: colons become slashes, leading slashes are stripped and
	/// repeated slashes collapsed, so ":a//b" becomes "a/b". The result serves as registry key,
	/// persistent file path and URL suffix.
	/// </summary>
	static string Conform (string id) {
		if (id == null) return null;
		id = id.Replace(':','/');
		while (id.StartsWith("/")) id = id.Substring(1);
		while (id.Contains("//")) id = id.Replace("//", "/");

		return id;
	}

	/// <summary>
	/// Register an asset that only exists in the persistant data folder and does not have a listed source URL in the build.
	/// </summary>
	/// <param name="id">Path to the downloaded asset, relative to Persistent Data root.</param>
	/// <param name="silent">Suppress "already registered" warnings.</param>
	public static void RegisterPersistentData (string id, bool silent = false) {
		id = Conform (id);
			
		if (id == null) {
			DevPanel.Log("Images.RegisterPersistentData: Null ID supplied");
			return;
		}

		if (assets.ContainsKey (id)) {
			if (!silent) DevPanel.Log ("Images.RegisterPersistentData: Duplicate ID " + id);
			return;
		}

		var item = new ImageInfo (id, null, true);
		assets.Add(id, item);
	}
		
	public static void Deregister (string id) {
		id = Conform (id);
			
		if (id == null) {
			DevPanel.Log("Images.Deregister: Null ID supplied");
			return;
		}

		var item = assets.ContainsKey(id) ? assets[id] : null;
		if (item == null) return;
		item.Destroy();

		assets.Remove (id);
	}

	public static ImageInfo GetInfo (string id) {
		id = Conform (id);
			
		if (id == null) {
			DevPanel.Log("Images.GetInfo: Null ID supplied");
			return null;
		}

		if (!assets.ContainsKey(id)) return null;

		return assets[id];
	}

	/// <summary>
	/// For an image still downloading, LoadDelayedImage is stored as the completion, so the saved
	/// file is loaded and then passed to ReplaceImage. A delayed image falls through to LoadImage,
	/// which queues it.
	/// </summary>
	public static void Replace (Image placeholder, string id, Material material = null) {
		id = Conform (id);

		var info = GetInfo (id);

		if (info == null) {
			DevPanel.Log("Images.Replace: Image " + id + " not registered");
			return;
		}
		if (placeholder == null) {
			DevPanel.Log("Images.Replace: Supplied Placeholder is null for " + id);
			return;
		}

		if (!info.isAvailable) {
			if (!info.isStreamingAsset && !info.isDownloaded) {
				info.material = material;
				info.userData = placeholder;
				info.OnDownloadComplete (LoadDelayedImage);
			}
			
			if (!info.delayedDownload) return;
		}

		info.material = material;
		info.userData = placeholder;
		info.LoadImage(ReplaceImage);
	}

	private static void LoadDelayedImage (ImageInfo info) {
		info.LoadImage (ReplaceImage);
	}

	/// <summary>
	/// Unity treats a destroyed Image as equal to null, so a placeholder removed during loading is
	/// caught below. A failed load leaves the placeholder visible. A success hides it and adds a
	/// RawImage child, sized by ScreenSize.BestFitSize from the placeholder and texture dimensions.
	/// </summary>
	private static void ReplaceImage (ImageInfo info) {
		Image placeholder = info.userData as Image;
		info.userData = null;

		if (placeholder == null) {
			DevPanel.Log("Images.ReplaceImage(" + info.id + "): Placeholder was destroyed before image was loaded");
			return;
		}

		if (info.texture == null) {
			placeholder.enabled = true;
			return;
		}

		placeholder.enabled = false;

		// DisposeReplacement searches for this same name; slashes are replaced so the id forms a
		// single name.
		var go = new GameObject("ReplacedImage-" + info.id.Replace('/','_'));
		var graphic = go.AddComponent<RawImage>();
		graphic.transform.SetParent(placeholder.transform);
		graphic.transform.localScale = Vector3.one;
		graphic.transform.localPosition = Vector3.zero;
		graphic.transform.localEulerAngles = Vector3.zero;

		graphic.rectTransform.sizeDelta = ScreenSize.BestFitSize(placeholder.rectTransform.sizeDelta.x, placeholder.rectTransform.sizeDelta.y, info.texture.width, info.texture.height, false);
		graphic.material = info.material;
		graphic.texture = info.texture;
	}

	/// <summary>
	/// Destroys the RawImage child made by ReplaceImage and frees the texture; images that are not
	/// available are left untouched.
	/// </summary>
	public static void DisposeReplacement (Image placeholder, string id, bool showPlaceholder = false) {
		id = Conform (id);

		var info = GetInfo (id);

		if (info == null || !info.isAvailable) return;

		UnityEngine.Object.Destroy(GameObjects.FindNested(placeholder.gameObject, "ReplacedImage-" + info.id.Replace('/','_'), true));

		info.UnloadImage();

		if (showPlaceholder) {
			placeholder.enabled = true;
		}
	}

	#region Loading and Unloading

	/// <summary>
	/// Entries already queued, shipped as streaming assets, downloaded or missing are skipped, so
	/// each pending download is queued once.
	/// </summary>
	public static void AddToLoaderQueue (ImageInfo info) {
		if (loadQueue.Contains(info)) return;

		if (info.isStreamingAsset) return;
		if (info.isDownloaded) return;
		if (info.isMissing) return;

		if (info.highPriority) {
			loadQueue.Insert(0, info);
		}
		else {
			loadQueue.Add (info);
		}
	}

	public static void RemoveFromLoaderQueue (ImageInfo info) {
		loadQueue.Remove (info);
	}

	/// <summary>
	/// Walks only the first workers entries, re-reading the bound on every pass, so a removal lets
	/// the next entry into the window. With workers 3 and five entries, of which the first is done,
	/// that entry is removed, i returns to 0, and the window covers the next three. Started
	/// downloads stay queued until a later frame sees them finished.
	/// </summary>
	static void OnUpdate () {
		for (int i = 0; i < Mathf.Min (workers, loadQueue.Count); i++) {
			var info = loadQueue[i];

			if (info.isMissing || info.isDownloaded) {
				loadQueue.RemoveAt(i);
				i--;
				continue;
			}

			if (!info.isDownloading) {
				info.StartDownload();
			}

			if (info.isDownloaded) {
				loadQueue.RemoveAt(i);
				i--;
			}
		}
	}
	#endregion Loading and Unloading

} // Images class
