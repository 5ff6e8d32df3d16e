/*
 * Keeps a single static, ordered registry of game levels and their saved progress in Unity
 * PlayerPrefs. Init must run once before anything else: until then, registering and saving only
 * log a message, and the queries return null, zero or false. Each Register call builds a Level,
 * restores and saves it, then appends it, so the order of calls sets each level's number and its
 * place in the list. SaveToPlayerPrefs unlocks the levels that follow each completed one, saves
 * every level, stores the format version and sends EVENT_PROGRESS_CHANGED. The remaining methods
 * walk the same list for neighbours, totals, a suggested next level and a debug report.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.draritec.lib {

    public static class Levels {
        public const string EVENT_PROGRESS_CHANGED = "levels_progress_changed";
        /// <summary>
        /// Used when a completed level's own unlockAhead is negative; a value of 0 on the level
        /// itself unlocks nothing.
        /// </summary>
        public static int defaultUnlockAhead = 1;

        /// <summary>
        /// The list order is the play order: Next, Prev and FindNextToProgress use positions in
        /// this list.
        /// </summary>
        public static List<Level> all { get; private set; }
        public static int version { get; private set; }
        /// <summary>
        /// Keys built from this prefix here include "Levels_Version".
        /// </summary>
        public static string savePrefix { get; private set; }

        private static bool initialised = false;

        // ################################################################
        public static void Init(int version) {
            // A repeated call is ignored, so the version from the first call and the levels
            // already registered are kept.
            if (initialised) { return; }
            initialised = true;
            savePrefix = "Levels_";
            Levels.version = version;
            all = new List<Level>();
        }

        public static void SaveToPlayerPrefs() {
            if (!initialised) {
                DevPanel.Log("Levels: Trying to save to playerprefs before initialising system");
                return;
            }
            // With defaultUnlockAhead 1, completing level 3 unlocks level 4; if level 3 has
            // unlockAhead 2, levels 4 and 5 are unlocked instead.
            foreach (var item in all) {
                if (!item.completed) { continue; }
                var unlockAhead = defaultUnlockAhead;
                if (item.unlockAhead >= 0) {
                    unlockAhead = item.unlockAhead;
                }
                var temp = item;
                for (int i = 0; i < unlockAhead; i++) {
                    // Once temp reaches the final level it stops advancing, so the remaining
                    // iterations do nothing and no level beyond the last is touched.
                    if (temp.isFinalLevel) { continue; }
                    temp = temp.next;
                    temp.locked = false;
                }
            }
            // Levels are written only after every unlock above has been applied, so each one is
            // saved with its final lock state.
            foreach (var item in all) {
                item.SaveToPlayerPrefs(false);
            }
            PlayerPrefs.SetInt(savePrefix + "Version", version);
            PlayerPrefs.Save();
            // Sent on every save, including those made through UnlockAll.
            Events.Send(EVENT_PROGRESS_CHANGED);
        }

        // ################################################################

        // alias for when you don't care about the title
        public static Level Register(string id) {
            // Returns null when not initialised or the id is a duplicate; Register(id, title) has
            // already logged why.
            var result = Register(id, string.Empty);
            if (result == null) { return null; }
            // update title
            result.title = result.number + ": " + id;
            return result;
        }

        public static Level Register(string id, string title) {
            if (!initialised) {
                DevPanel.Log("Levels: Trying to register '" + id + "' before initialising system");
                return null;
            }

            // The first registration of an id wins; a later one with the same id is refused and
            // returns null.
            if (Find(id) != null) {
                DevPanel.Log("Levels: ID " + id + " already exists");
                return null;
            }

            var level = new Level();
            level.id = id;
            level.title = title;
            // Both values are taken before the level is added, so the first level gets idx 0 and
            // number 1, the second gets idx 1 and number 2.
            level.idx = all.Count;
            level.number = all.Count + 1;
            // First level is always unlocked
            level.locked = all.Count == 0 ? false : true;
            level.completed = false;

            // restore settings
            level.LoadFromPlayerPrefs();
            // save all newly registered levels
            level.SaveToPlayerPrefs();

            // The level is added only after its state has been restored and saved.
            all.Add(level);

            return level;
        }

        public static Level Find(string id) {
            if (!initialised) {
                return null;
            }
            foreach (var item in all) {
                if (item.id == id) {
                    return item;
                }
            }
            return null;
        }

        public static Level Next(string id) {
            return Next(Find(id));
        }
        public static Level Next(Level level) {
            if (level == null) { return null; }
            // The place in all orders levels, not idx, which may skip numbers.
            var place = all.IndexOf(level);
            // A level that is not in the list gives place -1, so with at least one level
            // registered this returns the first level; the last level, or an empty list, gives
            // null.
            if (place >= (all.Count-1)) { return null; }
            return all[place + 1];
        }

        public static Level Prev(string id) {
            return Prev(Find(id));
        }
        public static Level Prev(Level level) {
            if (level == null) { return null; }
            var place = all.IndexOf(level);
            // The first level, or a level that is not in the list, has no predecessor.
            if (place <= 0) { return null; }
            return all[place - 1];
        }

        public static void UnlockAll() {
            if (!initialised) {
                DevPanel.Log("Levels: Trying to unlock all levels before initialising system");
                return;
            }
            foreach (var item in all) {
                item.locked = false;
            }
            // Saving through SaveToPlayerPrefs also stores the version and sends the progress
            // event.
            SaveToPlayerPrefs();
            DevPanel.Log("Unlocked all levels");
        }

        public static int TotalLevels() {
            if (!initialised) { return 0; }
            return all.Count;
        }

        public static int TotalCompleted() {
            if (!initialised) { return 0; }
            int result = 0;
            foreach (var item in all) {
                if (item.completed) {
                    result++;
                }
            }
            return result;
        }

        public static int TotalUnlocked() {
            if (!initialised) { return 0; }
            int result = 0;
            foreach (var item in all) {
                if (!item.locked) {
                    result++;
                }
            }
            return result;
        }

        public static int TotalScore() {
            if (!initialised) { return 0; }
            int result = 0;
            foreach (var item in all) {
                result += item.score;
            }
            return result;
        }

        public static int TotalStars() {
            if (!initialised) { return 0; }
            int result = 0;
            foreach (var item in all) {
                result += item.stars;
            }
            return result;
        }

        public static float TotalTime() {
            if (!initialised) { return 0f; }
            float result = 0f;
            foreach (var item in all) {
                // A time of float.MaxValue means no time was recorded, so it is left out of the
                // sum; Report shows such a level as "not set".
                if (item.time < float.MaxValue) {
                    result += item.time;
                }
            }
            return result;
        }

        public static bool AllLevelsComplete() {
            if (!initialised) { return false; }
            foreach (var item in all) {
                if (!item.completed) {
                    return false;
                }
            }
            return true;
        }

        public static Level FindNextToProgress() {
            if (!initialised) { return null; }
            if (all.Count == 0) {
                return null;
            }
            // return first unlocked uncompleted level
            foreach (var item in all) {
                if (item.locked) {
                    continue;
                }
                if (item.completed) {
                    continue;
                }
                return item;
            }
            // all levels completed
            // return level with lowest star score
            var result = all[0];
            foreach (var item in all) {
                if (item.locked) {
                    continue;
                }
                // Only strictly fewer stars replace the current pick, so ties go to the earlier
                // level; with stars 3, 1, 2, 1 the second level is returned.
                if (item.stars >= result.stars) {
                    continue;
                }
                result = item;
            }
            return result;
        }

        public static void Report() {
            if (!initialised) {
                DevPanel.Log("Levels report: System not initialised");
                return;
            }
            DevPanel.Log("Levels format v" + version);
            // find longest id first
            var longestId = 0;
            foreach (var item in all) {
                if (item.id.Length > longestId) {
                    longestId = item.id.Length;
                }
            }
            // The ID column is padded to the longest id, so the rows line up under the header.
            DevPanel.Log(string.Format("NUM | {0,-" + longestId + "} | L C | Score | Stars | Time", "ID"));
            foreach (var item in all) {
                var lockStatus = "L";
                if (!item.locked) {
                    lockStatus = " ";
                }
                var completed = "C";
                if (!item.completed) {
                    completed = " ";
                }
                var stars = string.Empty;
                for (int i=0; i<item.stars; i++) {
                    stars += "*";
                }
                var time = "not set";
                if (item.time < float.MaxValue) {
                    time = string.Format("{0:0.00}sec", item.time);
                }
                // Scores are zero-padded to five digits (42 prints as 00042), stars print as
                // asterisks in a five-wide column, and the time is right-aligned in ten
                // characters.
                DevPanel.Log(string.Format("{0,3} | {1,-" + longestId + "} | {2} {3} | {4:00000} | {5,-5} | {6,10}",
                    item.number, item.id, lockStatus, completed, item.score, stars, time));
            }
            DevPanel.Log("Unlocked:    " + TotalUnlocked() + "/" + TotalLevels());
            DevPanel.Log("Completed:   " + TotalCompleted() + "/" + TotalLevels());
            DevPanel.Log("Total score: " + TotalScore());
            DevPanel.Log("Total stars: " + TotalStars());
            DevPanel.Log("Total time:  " + TotalTime() + "sec");
        }


    }       // class

}       // namespace
