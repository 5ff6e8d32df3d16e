/*
 * Checks Native authorization requests: the delayed callback, and the held key that denies
 * requests when running as the editor.
 */
using UnityEngine;
using com.draritec.lib;
using Xunit;

namespace Game.Tests {

    public class NativeTests : FreshRun {

        [Fact]
        public void AuthorizationCallbackRunsOnceAfterTwoSeconds() {
            int calls = 0;
            Native.RequestUserAuthorization(UserAuthorization.WebCam, () => calls++);
            // Seven frames are 1.75 s, short of two seconds; four more reach 2.75 s, and the
            // callback is expected to have run exactly once.
            Frames(7);
            Assert.Equal(0, calls);
            Frames(4);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void LeftShiftDeniesAuthorizationOnlyInTheEditor() {
            Host.Press(KeyCode.LeftShift);
            try {
                Assert.True(Native.HasUserAuthorization(UserAuthorization.Microphone));
                Host.SetEditor(true);
                // Shift only denies in the editor; after the release, access is granted again
                // while still in the editor.
                Assert.False(Native.HasUserAuthorization(UserAuthorization.Microphone));
            }
            finally {
                Host.Release(KeyCode.LeftShift);
            }
            Assert.True(Native.HasUserAuthorization(UserAuthorization.Microphone));
        }
    }
}
