/*
 * Checks the Events registry: listeners keyed by event name, with or without a payload, removed
 * one by one or all at once, and the built-in update and scene events fired by frames and loads.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using com.draritec.lib;
using Xunit;

namespace Game.Tests {

    public class EventsTests : FreshRun {
        private readonly List<string> heard = new List<string>();

        private void Plain() { heard.Add("plain"); }
        private void WithPayload(object payload) { heard.Add("payload " + payload); }

        [Fact]
        public void ListenSendAndForget() {
            Events.Listen("hit", Plain, true);
            // The second identical Listen is expected to add nothing: each send yields one
            // "plain".
            Events.Listen("hit", Plain, true);
            Events.Listen("hit", WithPayload, true);
            Events.Send("hit", 5);
            // A send without a payload reaches the payload listener as null, which concatenates to
            // "payload ".
            Events.Send("hit");
            Assert.Equal(new[] { "plain", "payload 5", "plain", "payload " }, heard);

            heard.Clear();
            Events.Forget("hit", Plain);
            Events.Send("hit", 6);
            Events.Forget("hit", WithPayload);
            Events.Send("hit", 7);
            Assert.Equal(new[] { "payload 6" }, heard);
        }

        [Fact]
        public void ForgetAllKeepsPermanentListenersAndForceForgetAllDropsThem() {
            Events.Listen("hit", Plain, false);
            Events.Listen("hit", WithPayload, true);
            // The listener added with false survives ForgetAll and the one added with true does
            // not.
            Events.ForgetAll();
            Events.Send("hit", 1);
            Assert.Equal(new[] { "plain" }, heard);

            // ForceForgetAll drops even the listener that survived ForgetAll, so heard stays at
            // one entry.
            Events.ForceForgetAll("hit");
            Events.Send("hit", 2);
            Assert.Single(heard);
        }

        [Fact]
        public void UpdateEachFrameAndSceneChangedOnEachLoad() {
            Events.Listen(Events.EVENT_UPDATE, () => heard.Add("update"), true);
            Events.Listen(Events.EVENT_SCENE_CHANGED, () => heard.Add("scene"), true);
            Frames(2);
            Assert.Equal(new[] { "update", "update" }, heard);

            heard.Clear();
            SceneManager.LoadSceneAsync("main");
            Frames(1);
            // The load is applied at the start of the frame, so the scene event is heard before
            // that frame's update.
            Assert.Equal(new[] { "scene", "update" }, heard);
        }
    }
}
