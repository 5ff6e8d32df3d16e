/*
 * Checks the Levels list: registration order and titles, unlocking through completion and saving,
 * keeping only the best results across a restart, and the totals and next-level choice built on
 * them. Each test starts from Levels.Init(1) on a fresh run.
 */
using com.draritec.lib;
using Xunit;

namespace Game.Tests {

    public class LevelsTests : FreshRun {

        public LevelsTests() {
            Levels.Init(1);
        }

        [Fact]
        public void DuplicateIdIsLoggedAndReturnsNull() {
            // The first level registered after Init(1) has the title "1: x".
            Assert.Equal("1: x", Levels.Register("x").title);
            Level again = null;
            // Log captures console output, where the duplicate warning is expected.
            var log = Log(() => again = Levels.Register("x"));
            Assert.Null(again);
            Assert.Contains("Levels: ID x already exists", log);
            // A different title does not help: the id alone decides a duplicate.
            Assert.Null(Levels.Register("x", "X"));
        }

        [Fact]
        public void CompletionUnlocksTheNextAndSaveUnlocksAhead() {
            // idx may skip numbers; the order is still that of registration.
            var ids = new[] { "a", "b", "c", "d" };
            for (int i = 0; i < ids.Length; i++) Levels.Register(ids[i]).idx = 10 * (i + 1);
            // Only the first level starts unlocked.
            Assert.Equal(1, Levels.TotalUnlocked());

            var a = Levels.Find("a");
            a.unlockAhead = 2;
            a.completed = true;
            // Completing a unlocks only b at once; unlockAhead takes effect on save, opening c,
            // two ahead of a, but not d.
            Assert.False(Levels.Find("b").locked);
            Assert.True(Levels.Find("c").locked);

            Levels.SaveToPlayerPrefs();
            Assert.False(Levels.Find("c").locked);
            Assert.True(Levels.Find("d").locked);

            Levels.Find("d").completed = true;
            // d is last in registration order, so it is the final level and its prev is c,
            // although idx jumps by 10.
            Assert.True(Levels.Find("d").isFinalLevel);
            Assert.Equal("c", Levels.Find("d").prev.id);
        }

        [Fact]
        public void OnlyTheBestIsKeptAndReadBackAfterRestart() {
            var a = Levels.Register("a");
            Levels.Register("b").score = 5;
            a.completed = true;
            a.score = 10;
            // Worse results are ignored: score keeps 10, time keeps the lower 30 and stars keeps
            // 2.
            a.score = 5;
            a.time = 30f;
            a.time = 40f;
            a.stars = 2;
            a.stars = 1;
            Levels.SaveToPlayerPrefs();

            // Restart reads PlayerPrefs back, and registering the ids again picks up what was
            // saved.
            Restart();
            Levels.Init(1);
            a = Levels.Register("a");
            Levels.Register("b");
            Assert.True(a.completed);
            Assert.Equal(10, a.score);
            Assert.Equal(30f, a.time);
            Assert.Equal(2, a.stars);
            // b never set a time, so it reads float.MaxValue, and TotalTime leaves it out: the
            // total stays 30.
            Assert.Equal(float.MaxValue, Levels.Find("b").time);
            // b's score of 5 was saved too, though b is not completed: 10 + 5 = 15.
            Assert.Equal(15, Levels.TotalScore());
            Assert.Equal(30f, Levels.TotalTime());
            Assert.Equal(2, Levels.TotalStars());
            Assert.Equal(1, Levels.TotalCompleted());
        }

        [Fact]
        public void NextToProgressIsTheFirstOpenLevelElseTheFewestStars() {
            foreach (var id in new[] { "a", "b", "c" }) Levels.Register(id);
            Levels.Find("a").completed = true;
            // The first level not yet completed is chosen.
            Assert.Equal("b", Levels.FindNextToProgress().id);

            Levels.Find("a").stars = 3;
            Levels.Find("b").stars = 1;
            Levels.Find("c").stars = 2;
            Levels.Find("b").completed = true;
            Levels.Find("c").completed = true;
            Assert.True(Levels.AllLevelsComplete());
            // With all complete, the one with the fewest stars is chosen: b with 1.
            Assert.Equal("b", Levels.FindNextToProgress().id);
        }

        [Fact]
        public void ClearProgressLocksAndWipesTheLevel() {
            var a = Levels.Register("a");
            a.completed = true;
            a.score = 9;
            a.time = 3f;
            a.ClearProgress();
            // Clearing locks even the first level.
            Assert.True(a.locked);
            Assert.False(a.completed);
            Assert.Equal(0, a.score);
            Assert.Equal(float.MaxValue, a.time);
        }
    }
}
