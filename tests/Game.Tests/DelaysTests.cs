/*
 * Drives Delays through frames of 0.25 s each, so game-time delays land on exact frames: 0.5 s
 * fires on the second frame and 1 s on the fourth. Each callback appends to calls, and the tests
 * compare the order.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;
using com.draritec.lib;
using Xunit;

namespace Game.Tests {

    public class DelaysTests : FreshRun {
        private readonly List<string> calls = new List<string>();

        private void Call() { calls.Add("call"); }
        private void CallWith(int value) { calls.Add("with " + value); }

        [Fact]
        public void InvokeAfterGameTimeFramesOrRealTime() {
            Delays.Invoke(Call, 0.5f);
            // With true after the delay, 3 counts frames, so this fires on the third frame.
            Delays.Invoke(CallWith, 3, 3f, true);
            Delays.Invoke(() => calls.Add("real"), 0.3f, false, true, true);
            Frames(1);
            Assert.Empty(calls);
            Frames(1);
            Assert.Equal(new[] { "call" }, calls);
            Frames(1);
            Assert.Equal(new[] { "call", "with 3" }, calls);

            // The real-time entry waits on the clock, not on game time, so the sleep lets 0.3 s
            // truly pass.
            Thread.Sleep(400);
            Frames(5);
            Assert.Equal(new[] { "call", "with 3", "real" }, calls);
        }

        [Fact]
        public void SendEventAndForget() {
            Events.Listen("ping", () => calls.Add("ping"), true);
            Delays.SendEvent("ping", 0.25f);
            Delays.SendEvent("pong", 0.25f);
            Delays.Invoke(Call, 0.25f);
            Delays.Invoke(CallWith, 1, 0.25f);
            // ForgetEvent drops the pending send of ping and Forget drops the pending Call; pong
            // has no listener, so only CallWith is heard.
            Delays.ForgetEvent("ping");
            Delays.Forget(Call);
            Frames(1);
            Assert.Equal(new[] { "with 1" }, calls);

            // The listener is still there, so a new send after ForgetEvent arrives one frame
            // later.
            Delays.SendEvent("ping", 0.25f);
            Frames(1);
            Assert.Equal(new[] { "with 1", "ping" }, calls);
        }

        [Fact]
        public void PauseMovesTheDeadlineByThePause() {
            Delays.Invoke(Call, 1.5f);
            Delays.Invoke(CallWith, 2, 4f, true);
            Frames(2);
            Delays.PauseAll();
            Frames(8);
            Assert.Empty(calls);

            // 1 s and 2 frames were left at the pause.
            Delays.ResumeAll();
            // 0.25 s is one frame, so with 7 comes first; the 2 frames left for with 2 end on the
            // next frame, and the 1 s left for call ends four frames after the resume.
            Delays.Invoke(CallWith, 7, 0.25f);
            Frames(1);
            Assert.Equal(new[] { "with 7" }, calls);
            Frames(1);
            Assert.Equal(new[] { "with 7", "with 2" }, calls);
            Frames(2);
            Assert.Equal(new[] { "with 7", "with 2", "call" }, calls);
        }

        [Fact]
        public void SceneLoadCancelsOnlyTheEntriesThatAskIt() {
            Delays.Invoke(Call, 1f, false, true);
            Delays.Invoke(CallWith, 4, 1f, false, false);
            // The load is applied at the start of the next frame; the entry given true after false
            // is dropped by it, while the other fires at 1 s.
            SceneManager.LoadSceneAsync("main");
            Frames(4);
            Assert.Equal(new[] { "with 4" }, calls);
        }
    }
}
