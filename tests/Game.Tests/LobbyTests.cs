/*
 * Drives the lobby's MainMenu with simulated pads: after loading the lobby scene it builds four
 * joined markers, waiting markers and models, then presses pad buttons one frame at a time and
 * reads back App.Instance.players, the markers shown, the active scene and the models' rotation
 * and colours.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.draritec.lib;
using Xunit;

namespace Game.Tests {

    public class LobbyTests : FreshRun {
        private readonly Material shared = new Material(Shader.Find("Standard"));
        private readonly MainMenu menu;

        /// <summary>
        /// The lobby scene as the lobby example builds it, after its first frame.
        /// </summary>
        public LobbyTests() {
            // The load only happens on the next frame, so one frame runs before the menu is built.
            SceneManager.LoadSceneAsync("lobby");
            Frames(1);
            menu = new GameObject("MainMenu").AddComponent<MainMenu>();
            menu.playerJoined = Objects("Joined");
            menu.playerWaitingToJoin = Objects("Waiting");
            menu.playerModels = Objects("Model");
            menu.playerColors = new[] { new Color(1f, 0f, 0f), new Color(0f, 0f, 1f), new Color(0f, 1f, 0f), new Color(1f, 1f, 0f) };
            foreach (var model in menu.playerModels) {
                var body = new GameObject("Body");
                // Each model gets a Body child whose renderer shares one material, so per-slot
                // colouring can be checked.
                body.transform.SetParent(model.transform);
                body.AddComponent<MeshRenderer>().sharedMaterial = shared;
            }
            // The stick starts centred so no model turns in the first frame.
            Host.SetAxis("Joy3X", 0f);
            // One frame lets MainMenu start and set up its markers and colours.
            Frames(1);
        }

        private static GameObject[] Objects(string name) {
            return Enumerable.Range(0, 4).Select(i => new GameObject(name + i)).ToArray();
        }

        private static void Press(int pad, Pads.Buttons button) {
            // Unity numbers joystick buttons 20 per joystick from Joystick1Button0, so pad 2 with
            // A is the first button of the third joystick.
            var key = KeyCode.Joystick1Button0 + pad * 20 + (int)button;
            Host.Press(key);
            // The key is held for exactly one frame and released before the next.
            Frames(1);
            Host.Release(key);
        }

        private string Players() {
            // Each player as controller@slot, in list order.
            return string.Join(",", App.Instance.players.Select(p => p.controllerNum + "@" + p.slot));
        }

        private int[] Shown(GameObject[] markers) {
            return Enumerable.Range(0, 4).Where(i => markers[i].activeSelf).ToArray();
        }

        [Fact]
        public void PadsJoinInOrderAndLeave() {
            Assert.Empty(Shown(menu.playerJoined));
            Press(2, Pads.Buttons.A);
            Press(0, Pads.Buttons.A);
            // Pad 0 pressing A again is expected to change nothing.
            Press(0, Pads.Buttons.A);
            Assert.Equal("2@0,0@1", Players());
            Assert.Equal(new[] { 0, 1 }, Shown(menu.playerJoined));
            Assert.Equal(new[] { 2, 3 }, Shown(menu.playerWaitingToJoin));

            // B from a pad that never joined is ignored.
            Press(3, Pads.Buttons.B);
            Assert.Equal("2@0,0@1", Players());

            Press(2, Pads.Buttons.B);
            // Slots don't shift: pad 0 keeps slot 1 after pad 2 leaves slot 0.
            Assert.Equal("0@1", Players());
            Assert.Equal(new[] { 0 }, Shown(menu.playerJoined));
            Assert.Equal(new[] { 1, 2, 3 }, Shown(menu.playerWaitingToJoin));
        }

        [Fact]
        public void OnlySlotZerosPadStartsMainOnce() {
            int loads = 0;
            Events.Listen(Events.EVENT_SCENE_CHANGED, () => loads++, true);
            // Kept across the load, so a second Start reaches the same lobby.
            Object.DontDestroyOnLoad(menu.gameObject);
            Press(2, Pads.Buttons.A);
            Press(0, Pads.Buttons.A);

            // Pad 0 sits in slot 1, so its Start is expected to load nothing.
            Press(0, Pads.Buttons.Start);
            Frames(1);
            Assert.Equal("lobby", SceneManager.GetActiveScene().name);

            Press(2, Pads.Buttons.Start);
            Frames(1);
            // Pad 2 holds slot 0, so its Start loads main; the frame after the press applies the
            // load.
            Assert.Equal("main", SceneManager.GetActiveScene().name);
            Assert.Equal(1, loads);

            Press(2, Pads.Buttons.Start);
            Frames(1);
            // A second Start from the same pad is expected to load nothing more.
            Assert.Equal(1, loads);
        }

        [Fact]
        public void StickTurnsTheModelOfThePlayersSlot() {
            Press(2, Pads.Buttons.A);
            // Pad 2 reads axis Joy3X and holds slot 0, so model 0 should turn.
            Host.SetAxis("Joy3X", 1f);
            Frames(1);
            Host.SetAxis("Joy3X", 0f);
            Frames(1);

            // -200 degrees a second at full stick: a 0.25 s frame turns 50 degrees.
            Assert.Equal(310f, menu.playerModels[0].transform.localEulerAngles.y, 3);
            // Model 2 belongs to slot 2, not to pad 2, and stays unturned.
            Assert.Equal(0f, menu.playerModels[2].transform.localEulerAngles.y);
        }

        [Fact]
        public void ModelsCarryTheirSlotColoursOnTheirOwnMaterials() {
            for (int i = 0; i < 4; i++) {
                var renderer = menu.playerModels[i].GetComponentsInChildren<Renderer>().Single();
                // Each model's renderer takes its own material copy in its slot colour, leaving
                // the shared material white.
                Assert.Equal(menu.playerColors[i], renderer.material.color);
                Assert.NotSame(shared, renderer.material);
            }
            Assert.Equal(new Color(1f, 1f, 1f), shared.color);
        }
    }
}
