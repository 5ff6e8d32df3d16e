/*
 * Checks the effect components through Host frames: each test builds objects with renderers, adds
 * a component, runs a frame so it can act, and reads back the render queues or active state it
 * produced. Renderer gives each object fresh materials, so separate objects never share one unless
 * a test wires it.
 */
using UnityEngine;
using com.draritec.lib;
using com.draritec.lib.components;
using Xunit;

namespace Game.Tests {

    public class ComponentsTests : FreshRun {

        /// <summary>
        /// Builds a MeshRenderer on a new object whose shared materials are new Standard materials,
        /// one per entry of queues, in that order; Renderer("Many", 2000, 2000) gives two materials
        /// at 2000.
        /// </summary>
        private static Renderer Renderer(string name, params int[] queues) {
            var renderer = new GameObject(name).AddComponent<MeshRenderer>();
            renderer.sharedMaterials = System.Array.ConvertAll(queues, q => new Material(Shader.Find("Standard")) { renderQueue = q });
            return renderer;
        }

        [Fact]
        public void PerformanceDisableHidesAboveItsLevel() {
            var component = new GameObject("Effect").AddComponent<PerformanceDisable>();
            try {
                // One frame lets the component start before quality changes.
                Frames(1);
                // The test expects the change to hide or show the object at once, with no frame in
                // between.
                Performance.quality = 2;
                Assert.False(component.gameObject.activeSelf);
                Performance.quality = 1;
                Assert.True(component.gameObject.activeSelf);
            }
            finally {
                // Performance is static and Restart does not reset it, so quality goes back to 0
                // even when an assertion fails.
                Performance.quality = 0;
            }
        }

        [Fact]
        public void SetRenderQueueGoesInFrontOfOrBehindOnItsOwnMaterials() {
            var other = Renderer("Other", 3000);
            var front = Renderer("Front", 2000).gameObject.AddComponent<SetRenderQueue>();
            var original = front.GetComponent<Renderer>().sharedMaterial;
            front.queues = new int[0];
            front.inFrontOfObject = other.gameObject;
            var behind = Renderer("Behind", 2000).gameObject.AddComponent<SetRenderQueue>();
            behind.queues = new int[0];
            behind.inFrontOfObject = other.gameObject;
            // With both objects pointing at the same renderer, behindObject is expected to win:
            // 3000 - 1 = 2999.
            behind.behindObject = other.gameObject;
            var unset = Renderer("Unset", 2000).gameObject.AddComponent<SetRenderQueue>();
            unset.queue = 5;
            Frames(1);

            // In front of a 3000 object gives 3001 on the instance material, while the shared
            // material it was copied from keeps 2000.
            Assert.Equal(3001, front.GetComponent<Renderer>().material.renderQueue);
            Assert.Equal(2000, original.renderQueue);
            Assert.Equal(2999, behind.GetComponent<Renderer>().material.renderQueue);
            // With queues left at its default and no object given, setting queue = 5 alone is
            // expected to leave 2000.
            Assert.Equal(2000, unset.GetComponent<Renderer>().material.renderQueue);
        }

        [Fact]
        public void SetRenderQueueQueuesOverrideEachMaterialAndFollowOnUpdate() {
            var other = Renderer("Other", 3000);
            var component = Renderer("Many", 2000, 2000).gameObject.AddComponent<SetRenderQueue>();
            component.queue = 100;
            // queues wins over queue: the two materials take 10 and 20, the third entry has no
            // material, and 100 is never used.
            component.queues = new[] { 10, 20, 30 };
            Frames(1);
            var materials = component.GetComponent<Renderer>().materials;
            Assert.Equal(10, materials[0].renderQueue);
            Assert.Equal(20, materials[1].renderQueue);

            component.queues = new int[0];
            component.inFrontOfObject = other.gameObject;
            Frames(1);
            // With onUpdate still false the new settings are not applied, so the queue stays 10.
            Assert.Equal(10, component.GetComponent<Renderer>().material.renderQueue);
            component.onUpdate = true;
            Frames(1);
            // Once onUpdate is set the next frame reapplies them: in front of Other gives 3001.
            Assert.Equal(3001, component.GetComponent<Renderer>().material.renderQueue);
        }

        [Fact]
        public void SetSharedRenderQueueChangesEveryRendererSharingTheMaterial() {
            // Works on shared materials, so a second renderer given sharedMaterials[1] sees the
            // change too; an entry of 0 is written as 0.
            var component = Renderer("Shared", 2000, 2000).gameObject.AddComponent<SetSharedRenderQueue>();
            var sharing = new GameObject("Sharing").AddComponent<MeshRenderer>();
            sharing.sharedMaterial = component.GetComponent<Renderer>().sharedMaterials[1];
            component.queue = 100;
            component.queues = new[] { 0, 40 };
            Frames(1);
            Assert.Equal(0, component.GetComponent<Renderer>().sharedMaterial.renderQueue);
            Assert.Equal(40, sharing.sharedMaterial.renderQueue);
        }
    }
}
