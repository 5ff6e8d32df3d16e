/*
 * Serves image files over a local HttpListener and checks how Images downloads, stores, shows and
 * drops them. Each test writes files into served, streaming or persistent, registers ids, and
 * pumps frames until the state it waits for appears; a placeholder Image gets a RawImage child
 * once a texture is ready. Downloads run on background threads in real time, so FramesUntil sleeps
 * between frames.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {

    public class ImagesTests : FreshRun, IDisposable {
        // A 2x4 PNG.
        private static readonly byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAAECAIAAAArjXluAAAAC0lEQVR42mNgwA0AABwAAcdGaXkAAAAASUVORK5CYII=");
        /// <summary>
        /// Folder served over HTTP; streaming and persistent come from FreshRun.
        /// </summary>
        private readonly string served = Directory.CreateTempSubdirectory().FullName;
        private readonly HttpListener server = new HttpListener();

        /// <summary>
        /// Serves the served folder on 127.0.0.1, 404 for what isn't there.
        /// </summary>
        public ImagesTests() {
            // Binding to port 0 lets the system choose a free port; the probe is stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            server.Prefixes.Add(url);
            server.Start();
            // Each request maps its path to a file under served; the loop answers one request at a
            // time until the server is closed.
            Task.Run(async () => {
                while (true) {
                    var context = await server.GetContextAsync();
                    var file = Path.Combine(served, context.Request.Url.AbsolutePath.TrimStart('/'));
                    if (File.Exists(file)) { await context.Response.OutputStream.WriteAsync(File.ReadAllBytes(file)); }
                    else { context.Response.StatusCode = 404; }
                    // Closing the response sends it, with the file's bytes or the 404.
                    context.Response.Close();
                }
            });
            Images.Init();
            Images.SetBaseURL(url);
        }

        public void Dispose() {
            // xUnit calls Dispose after each test, freeing the port.
            server.Close();
        }

        private void Write(string folder, string id, byte[] bytes) {
            // Ids may hold folders, as in pics/b.png.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, id)));
            File.WriteAllBytes(Path.Combine(folder, id), bytes);
        }

        private static void FramesUntil(Func<bool> done) {
            // At most 500 frames with a 10 ms sleep each, about 5 s; on timeout it simply returns
            // and the assertions that follow report the failure.
            for (int i = 0; i < 500 && !done(); i++) {
                Frames(1);
                Thread.Sleep(10);
            }
        }

        private static Image Placeholder() {
            var placeholder = new GameObject("Placeholder").AddComponent<Image>();
            // 200x100, so the fitting of an image into it can be checked.
            placeholder.rectTransform.sizeDelta = new Vector2(200f, 100f);
            return placeholder;
        }

        [Fact]
        public void DownloadReplacesThePlaceholderAndStaysDownloadedAfterRestart() {
            // Counted first so the test can check that disposing the replacement destroys its
            // texture.
            var textures = Resources.FindObjectsOfTypeAll<Texture>().Length;
            Write(served, "pics/b.png", png);
            // The id with a colon is stored under persistent/pics/b.png and, in GetInfo, also
            // answers to pics/b.png.
            Images.Register("pics:b.png");
            var placeholder = Placeholder();
            Images.Replace(placeholder, "pics:b.png");
            FramesUntil(() => Images.GetInfo("pics/b.png").isDownloaded);

            Assert.Equal(png, File.ReadAllBytes(Path.Combine(persistent, "pics", "b.png")));
            Assert.False(placeholder.enabled);
            var replaced = placeholder.transform.GetChild(0).gameObject;
            // The colon of the id becomes an underscore in the child's name.
            Assert.Equal("ReplacedImage-pics_b.png", replaced.name);
            Assert.Equal(2, replaced.GetComponent<RawImage>().texture.width);
            // The 2x4 image fitted into 200x100 keeping its shape: the height of 100 limits, so
            // the width is 100 * 2 / 4 = 50.
            Assert.Equal(new Vector2(50f, 100f), replaced.GetComponent<RawImage>().rectTransform.sizeDelta);

            Images.DisposeReplacement(placeholder, "pics:b.png", true);
            Assert.Equal(0, placeholder.transform.childCount);
            Assert.True(placeholder.enabled);
            Assert.Equal(textures, Resources.FindObjectsOfTypeAll<Texture>().Length);

            // After a restart the saved copy counts as downloaded at once, without any frame.
            Restart();
            Images.Init();
            Images.Register("pics:b.png");
            Assert.True(Images.GetInfo("pics:b.png").isDownloaded);
        }

        [Fact]
        public void LocalImagesAreShownWithoutDownload() {
            Write(streaming, "s.png", png);
            Images.Register("s.png");
            var placeholder = Placeholder();
            // Streaming images are shown within the same call, with no frame run.
            Images.Replace(placeholder, "s.png");
            Assert.Equal("ReplacedImage-s.png", placeholder.transform.GetChild(0).gameObject.name);

            Write(persistent, "p.png", png);
            Images.RegisterPersistentData("p.png");
            Images.RegisterPersistentData("absent.png");
            Images.Replace(placeholder, "p.png");
            Assert.Equal("ReplacedImage-p.png", placeholder.transform.GetChild(1).gameObject.name);
            // A persistent id with no file is missing straight away and never counts as
            // downloaded.
            Assert.True(Images.GetInfo("absent.png").isMissing);
            Assert.False(Images.GetInfo("absent.png").isDownloaded);
        }

        [Fact]
        public void NotFoundNoImageOrNoUrlMarkTheImageMissing() {
            // Three bytes that are no image: the fetch succeeds, yet the image is expected to end
            // up missing and the placeholder stays enabled.
            Write(served, "text.png", new byte[] { 1, 2, 3 });
            Images.Register("gone.png");
            Images.Register("text.png");
            var placeholder = Placeholder();
            Images.Replace(placeholder, "text.png");
            FramesUntil(() => Images.GetInfo("gone.png").isMissing && Images.GetInfo("text.png").isMissing);
            Assert.True(Images.GetInfo("gone.png").isMissing);
            Assert.True(Images.GetInfo("text.png").isMissing);
            Assert.False(Images.GetInfo("text.png").isDownloaded);
            Assert.True(placeholder.enabled);

            // With no base URL there is nothing to fetch, and one frame marks the image missing.
            Images.SetBaseURL(null);
            Images.Register("nourl.png");
            Frames(1);
            Assert.True(Images.GetInfo("nourl.png").isMissing);
        }

        [Fact]
        public void OnlyTheWorkerWindowDownloadsAndHighPriorityGoesFirst() {
            foreach (var id in new[] { "1.png", "2.png", "3.png", "4.png" }) Images.Register(id);
            // The fourth argument true gives urgent high priority, so it takes a place ahead of 3
            // and 4.
            Images.Register("urgent.png", false, null, true);
            Frames(1);
            Assert.True(Images.GetInfo("urgent.png").isDownloading);
            Assert.True(Images.GetInfo("1.png").isDownloading);
            Assert.True(Images.GetInfo("2.png").isDownloading);
            // The test expects three downloads at a time here, leaving 3 and 4 waiting.
            Assert.False(Images.GetInfo("3.png").isDownloading);
            Assert.False(Images.GetInfo("4.png").isDownloading);

            // A download cut short by Deregister stops polling and frees its place in the window.
            Images.Deregister("1.png");
            Frames(1);
            Assert.True(Images.GetInfo("3.png").isDownloading);
        }
    }
}
