/*
 * Gives game code one static entry point for device features: vibration, flashlight, locale codes
 * and user permission requests. Each feature method calls Init on first use, and Init creates a
 * persistent GameObject carrying a NativeComponent. In the editor the feature methods return at
 * once with false, an empty string or nothing. Buzz(string) keeps its pattern in a static field,
 * and ContinueBuzzPattern takes one character per step and schedules the next step through Delays.
 * RequestUserAuthorization keeps the caller's callback, and on non-iPhone platforms or in the
 * editor runs it two seconds later.
 */
using System;
using UnityEngine;
using com.draritec.lib.runtime;

namespace com.draritec.lib {

    public static class Native {

        private static bool initialised = false;
        /// <summary>
        /// Holds only the characters not yet played; each step removes the first one.
        /// </summary>
        private static string buzzPattern;    // used for adding delays between Buzz calls
        private static GameObject asyncReceiver;
        private static NativeComponent nativeComponent;
        private static Action onAuthorizationComplete;

        public static void Init() {
            if (initialised) { return; }
            initialised = true;

            // Created once per run; Init returns early on later calls, so no second receiver is
            // made.
            asyncReceiver = new GameObject("DraritecNative");
            nativeComponent = asyncReceiver.AddComponent<NativeComponent>();
            nativeComponent.onAuthCompleteCallback = null;
            // NOTE: This object can never be destroyed
            UnityEngine.Object.DontDestroyOnLoad(asyncReceiver);

            if (Application.isEditor) { return; }

            return;
        }

        public static void Buzz() {
            if (!initialised) { Init(); }
            if (Application.isEditor) { return; }
            // The default buzz lasts 20 ms, the same length as a '.' in a pattern.
            Buzz(20);
        }

        public static void Buzz(int milliseconds) {
            if (!initialised) { Init(); }
            if (Application.isEditor) { return; }
            return;
        }

        /// <summary>
        /// Buzz in a morse code like pattern. Use '.' for short and '-' for a long buzz.
        /// </summary>
        public static void Buzz(string pattern) {
            if (!initialised) { Init(); }
            if (Application.isEditor) { return; }
            buzzPattern = pattern;  // store for later
            ContinueBuzzPattern();
        }
        
        private static void ContinueBuzzPattern() {
            // Cancels any pending ContinueBuzzPattern call before this step schedules its own.
            Delays.Forget(ContinueBuzzPattern);
            // An empty pattern ends the chain and no further call is scheduled.
            if (buzzPattern.Length <= 0) { return; }
            var current = buzzPattern[0];         // get first character
            buzzPattern = buzzPattern.Substring(1);  // cut first character
            // For ". -" this plays a 20 ms buzz and waits 0.1 s, then waits 0.32 s for the space,
            // plays a 300 ms buzz and waits 0.32 s, then stops on the empty pattern.
            switch (current) {
                case '.':
                    Buzz(20);
                    Delays.Invoke(ContinueBuzzPattern, 0.1f, false, false, true);
                    break;
                case '-':
                    Buzz(300);
                    Delays.Invoke(ContinueBuzzPattern, 0.32f, false, false, true);
                    break;
                case ' ':
                    Delays.Invoke(ContinueBuzzPattern, 0.32f, false, false, true);
                    break;
                default:
                    // no valid character received, skip over it
                    ContinueBuzzPattern();
                    break;
            }
        }

        // ###########################

        public static bool HasFlashlight() {
            if (!initialised) { Init(); }
            if (Application.isEditor) { return false; }
            return false;
        }

        public static void FlashlightOn() {
            if (!initialised) { Init(); }
            if (Application.isEditor) { return; }
            return;
        }

        public static void FlashlightOff() {
            if (!initialised) { Init(); }
            if (Application.isEditor) { return; }
            return;
        }

        // ###########################

        public static string GetLanguageCode() {
            if (!initialised) { Init(); }
            if (Application.isEditor) { return string.Empty; }
            return string.Empty;
        }

        public static string GetCountryCode() {
            if (!initialised) { Init(); }
            if (Application.isEditor) { return string.Empty; }
            return string.Empty;
        }

        // ###########################

        // NOTE: Callback will always return, no matter if user has authorized or not.
        public static void RequestUserAuthorization(UserAuthorization permission, Action onComplete) {
            // Only one callback is held, so a second request made before the first completes
            // replaces the earlier callback.
            onAuthorizationComplete = onComplete;
            if (Application.isEditor ||
                (Application.platform != RuntimePlatform.IPhonePlayer)) {
                // Outside iPhone builds, and in the editor, the request completes with a fixed
                // two-second delay and no real permission prompt.
                Delays.Invoke(UserAuthRequestComplete, 2f, false);
                return;
            }
            return;
        }

        private static void UserAuthRequestComplete() {
            if (onAuthorizationComplete != null) {
                onAuthorizationComplete();
            }
            // Cleared after the call, so one request runs its callback at most once.
            onAuthorizationComplete = null;
        }

        public static bool HasUserAuthorization(UserAuthorization permission) {
            if(Application.isEditor) {
                // In the editor, holding Left Shift makes every permission read as denied;
                // otherwise the result is true for any permission.
                if (Input.GetKey(KeyCode.LeftShift)) {
                    return false;
                }
            }
            return true;
        }

    }       // class

}       // namespace
