using System.Collections.Generic;
using UnityEngine;

namespace com.draritec.lib {

	/// <summary>
	/// Singular representation of a level or level type within the game.
	/// </summary>
	public class Level {
		private Dictionary<string, object> metadata = new Dictionary<string, object> ();

		/// <summary>
		/// A new level starts locked with the worst possible time, so the first real time always
		/// counts as a best.
		/// </summary>
		private bool _locked = true;
		private bool _completed;
		private int _score;
		private float _time = float.MaxValue;
		private int _stars;

		/// <summary>
		/// Starts dirty so a level never loaded from storage still writes its defaults on the first
		/// save.
		/// </summary>
		private bool dirty = true;

		public Level() {
			unlockAhead = -1;
		}

		/// <summary>
		/// Defines the persistance identifier.
		/// </summary>
		/// <value>A string that cannot change without losing progress.</value>
		public string id {get; set;}
		/// <summary>
		/// Defines the ordering/position of this level relative to other levels.
		/// </summary>
		/// <value>Non-contiguous integer that, once published, should not change without losing progress.</value>
		public int idx {get; set;}
		/// <summary>
		/// The number for this level. Emphemeral value outside of scope of this class. Do not use for string comparison or persistance.
		/// </summary>
		/// <value>The number to display for this level on any sort of ordered list (such as LevelSelect).</value>
		public int number {get; set;} //the emphemeral level number... do not use for comparison or persistance, could change!!!
		public string title {get; set;}
		/// <summary>
		/// How many subsequent levels to unlock when this level is completed. -1 unlocks the total available levels.
		/// </summary>
		/// <value>Value truncated when greater than the number of otherwise eligible levels, and defaults to unlocking all levels.</value>
		public int unlockAhead {get; set;}

		/// <summary>
		/// Whether this level is currently playable by the user.
		/// </summary>
		/// <value><c>true</c> if locked; otherwise, <c>false</c>.</value>
		public bool locked {
			get {
				return _locked;
			}
			set {
				// Locking is one-way: assigning true is ignored, and only ClearProgress locks a
				// level again.
				if (!value) {
					_locked=value;
					dirty=true;
				}
			}
		}

		/// <summary>
		/// Whether this level has been completed, skipped, or in any way "graduated".
		/// </summary>
		/// <value><c>true</c> if completed; otherwise, <c>false</c> (locked levels are rarely completed).</value>
		public bool completed {
			get {
				return _completed;
			}
			set {
				// Completion is one-way as well; assigning false is ignored.
				if (value) {
					_completed=value;
					//completing a level also unlocks it
					locked = false;
					dirty = true;
					// Completing a level also unlocks the one after it, unless this level is the
					// last.
					if (!isFinalLevel) next.locked = false;
				} 
			}
		}

		/// <summary>
		/// The players score in this level.
		/// </summary>
		/// <value>Does not need to be supplied, but this is intended for score-based games.</value>
		public int score {
			get {
				return _score;
			}
			set {
				// Only a higher score is kept, so the value is always the best score.
				if (value <= _score) return;
				_score = value;
				dirty = true;
			}
		}

		/// <summary>
		/// The players best time for this level.
		/// </summary>
		/// <value>Does not need to be supplied, but this is intended for race-based games.</value>
		public float time {
			get {
				return _time;
			}
			set {
				// Lower is better for time; slower or equal times are ignored.
				if (value >= _time) return;
				_time = value;
				dirty = true;
			}
		}

		/// <summary>
		/// How many stars were awarded to the player on this level.
		/// </summary>
		/// <value>Does not need to be supplied.</value>
		public int stars {
			get {
				return _stars;
			}
			set {
				// Only a higher star count is kept.
				if (value <= _stars) return;
				_stars = value;
				dirty = true;
			}
		}

		public Level next {
			get {
				return Levels.Next (this);
			}
		}

		public Level prev {
			get {
				return Levels.Prev (this);
			}
		}

		public bool isFinalLevel {
			get {
				// Final means no level follows in registration order; idx may skip numbers.
				if (Levels.Next(this) == null) return true;
				return false;
			}
		
		}

		/// <summary>
		/// Defines additional non-persisted properties for this level. Used for things like scene names.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="val">Value.</param>
		public Level SetMeta(string key, string val) {
			// Adding a new key or assigning an existing one overwrites any earlier value; metadata
			// is never saved.
			if (!metadata.ContainsKey(key)) metadata.Add(key, val);
			metadata[key] = val;
			return this;
		}

		/// <summary>
		/// Defines additional non-persisted properties for this level. Used for things like scene names.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="val">Value.</param>
		public Level SetMeta(string key, int val) {
			if (!metadata.ContainsKey(key)) metadata.Add(key, val);
			metadata[key] = val;
			return this;
		}

		/// <summary>
		/// Defines additional non-persisted properties for this level. Used for things like scene names.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="val">Value.</param>
		public Level SetMeta(string key, float val) {
			if (!metadata.ContainsKey(key)) metadata.Add(key, val);
			metadata[key] = val;
			return this;
		}

		/// <summary>
		/// Defines additional non-persisted properties for this level. Used for things like scene names.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="val">Value.</param>
		public Level SetMeta(string key, bool val) {
			if (!metadata.ContainsKey(key)) metadata.Add(key, val);
			metadata[key] = val;
			return this;
		}

		/// <summary>
		/// Retreive additional non-persested properties for this level. Used for things like scene names.
		/// </summary>
		/// <param name="key">Key.</param>
		public T GetMeta<T>(string key)  {
			// A missing key returns default(T); a stored value of another type throws on the cast.
			if (!metadata.ContainsKey(key)) return default(T);
			return (T)metadata[key];
		}

		/// <summary>
		/// Defines additional persisted properties for this level. Used for things like title override, or HTML.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="val">Value.</param>
		public void SetPersistent (string key, string val) {
			// The value is written to PlayerPrefs at once but only saved to disk by
			// PlayerPrefs.Save.
			dirty = true;
			PlayerPrefs.SetString(Levels.savePrefix + id +"_persistent_"+key, val);
		}
		/// <summary>
		/// Defines additional persisted properties for this level. Used for things like title override, or HTML.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="val">Value.</param>
		public void SetPersistent (string key, int val) {
			dirty = true;
			PlayerPrefs.SetInt(Levels.savePrefix + id +"_persistent_"+key, val);
		}
		/// <summary>
		/// Defines additional persisted properties for this level. Used for things like title override, or HTML.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="val">Value.</param>
		public void SetPersistent (string key, float val) {
			dirty = true;
			PlayerPrefs.SetFloat(Levels.savePrefix + id +"_persistent_"+key, val);
		}
		/// <summary>
		/// Defines additional persisted properties for this level. Used for things like title override, or HTML.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="val">Value.</param>
		public void SetPersistent (string key, bool val) {
			dirty = true;
			PlayerPrefs.SetInt(Levels.savePrefix + id +"_persistent_"+key, val ? 1 : 0);
		}

		/// <summary>
		/// Retrieves additional persisted properties for this level. Used for things like title override, or HTML.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="defaultVal">Default value.</param>
		public string GetPersistent (string key, string defaultVal) {
			return PlayerPrefs.GetString(Levels.savePrefix + id+"_persistent_"+key, defaultVal);
		}
		/// <summary>
		/// Retrieves additional persisted properties for this level. Used for things like title override, or HTML.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="defaultVal">Default value.</param>
		public int GetPersistent (string key, int defaultVal) {
			return PlayerPrefs.GetInt(Levels.savePrefix + id+"_persistent_"+key, defaultVal);
		}
		/// <summary>
		/// Retrieves additional persisted properties for this level. Used for things like title override, or HTML.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="defaultVal">Default value.</param>
		public float GetPersistent (string key, float defaultVal) {
			return PlayerPrefs.GetFloat(Levels.savePrefix + id+"_persistent_"+key, defaultVal);
		}
		/// <summary>
		/// Retrieves additional persisted properties for this level. Used for things like title override, or HTML.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="defaultVal">Default value.</param>
		public bool GetPersistent (string key, bool defaultVal) {
			// Bools are stored as 1 or 0; any other stored number reads as false.
			return PlayerPrefs.GetInt(Levels.savePrefix + id+"_persistent_"+key, defaultVal ? 1 : 0) == 1;
		}

		/// <summary>
		/// Writes the persisted data to storage.
		/// </summary>
		public void SaveToPlayerPrefs() {
			SaveToPlayerPrefs(true);
		}

		/// <summary>
		/// Writes the persisted data to storage.
		/// </summary>
		public void SaveToPlayerPrefs (bool saveNow) {
			// Nothing changed since the last save or load, so nothing is written and no event is
			// sent.
			if (!dirty) return;
			PlayerPrefs.SetInt (Levels.savePrefix+id + "locked", locked ? 1 : 0);
			PlayerPrefs.SetInt (Levels.savePrefix+id + "completed", completed ? 1:0);
			PlayerPrefs.SetInt (Levels.savePrefix+id + "score", score);
			PlayerPrefs.SetFloat (Levels.savePrefix+id + "time", time);
			PlayerPrefs.SetInt(Levels.savePrefix+id + "stars", stars);

			// Without saveNow the values are written to PlayerPrefs only, with no disk save and no
			// levels_progress_changed event.
			if (saveNow) {
				PlayerPrefs.Save ();
				Events.Send(Levels.EVENT_PROGRESS_CHANGED);
			}

			dirty = false;
		}

		/// <summary>
		/// Fetches the persisted data from storage.
		/// </summary>
		public void LoadFromPlayerPrefs() {
			// The level counts as clean only when all five keys exist; any missing key leaves it
			// dirty so the next save writes the full record.
			bool cached = true;

			if (!PlayerPrefs.HasKey (Levels.savePrefix + id + "locked")) {
				cached = false;
			}
			else _locked = PlayerPrefs.GetInt (Levels.savePrefix + id + "locked") == 1;

			if (!PlayerPrefs.HasKey (Levels.savePrefix + id + "completed")) {
				cached = false;
			}
			else _completed = PlayerPrefs.GetInt (Levels.savePrefix + id + "completed") == 1;

			if (!PlayerPrefs.HasKey (Levels.savePrefix + id + "score")) {
				cached = false;
			}
			else _score = PlayerPrefs.GetInt (Levels.savePrefix + id + "score");

			if (!PlayerPrefs.HasKey (Levels.savePrefix + id + "stars")) {
				cached = false;
			}
			else _stars = PlayerPrefs.GetInt (Levels.savePrefix + id + "stars");

			if (!PlayerPrefs.HasKey (Levels.savePrefix + id + "time")) {
				cached = false;
			}
			else _time = PlayerPrefs.GetFloat (Levels.savePrefix + id + "time");
		
			if (cached) dirty = false;
		}

		/// <summary>
		/// Wipes out the player state on this level.
		/// </summary>
		public void ClearProgress() {
			// The stored values are written straight away, so the dirty flag is left unchanged.
			PlayerPrefs.SetInt (Levels.savePrefix+id + "locked", 1);
			PlayerPrefs.SetInt (Levels.savePrefix+id + "completed", 0);
			PlayerPrefs.SetInt (Levels.savePrefix+id + "score", 0);
			PlayerPrefs.SetFloat (Levels.savePrefix+id + "time", float.MaxValue);
			PlayerPrefs.SetInt(Levels.savePrefix+id + "stars", 0);

			_locked = true;
			_completed = false;
			_score = 0;
			_time = float.MaxValue;
			_stars = 0;
		}
	}
}
