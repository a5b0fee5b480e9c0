/*
 * Stand-in for the AnimatedGifPlayer asset: FilePath and Init(). Init decodes every frame of the
 * GIF (StbImageSharp); Update shows them in turn on this object's renderer, each for its delay.
 * Each frame is a texture named after the file and its index (a.gif#1); pixels are not drawn.
 * Once loaded, it reports the first frame's aspect and the load, as the video component does.
 */
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using UnityEngine;

namespace AnimatedGifPlayer
{
    public class AnimatedGifPlayer : MonoBehaviour
    {
        public string FilePath;

        readonly List<Texture2D> frames = new List<Texture2D>();
        readonly List<float> delays = new List<float>();
        int current;
        float shownFor;

        public void Init()
        {
            frames.Clear();
            delays.Clear();
            try
            {
                using (FileStream stream = File.OpenRead(FilePath))
                    foreach (AnimatedFrameResult frame in ImageResult.AnimatedGifFramesFromStream(stream, StbImageSharp.ColorComponents.RedGreenBlueAlpha))
                    {
                        frames.Add(new Texture2D(frame.Width, frame.Height) { name = Path.GetFileName(FilePath) + "#" + frames.Count });
                        delays.Add(frame.DelayInMs / 1000f);
                    }
            }
            catch (System.Exception e) when (e is IOException || e is System.InvalidOperationException)
            {
                Debug.Log("AnimatedGifPlayer: cannot read " + FilePath + ": " + e.Message);
            }
            Show(0);
            if (frames.Count > 0)
            {
                GameObject.Find("AROSizeController").SendMessage("setAroOriginalScale", frames[0].width * 1.0f / frames[0].height);
                GameObject.Find("MessageReceiver").SendMessage("onLoadFinished");
            }
        }

        void Show(int index)
        {
            current = index;
            shownFor = 0;
            if (frames.Count > 0) GetComponent<Renderer>().material.mainTexture = frames[index];
        }

        void Update()
        {
            if (frames.Count == 0) return;
            shownFor += Time.deltaTime;
            if (shownFor >= delays[current] - 1e-4f) Show((current + 1) % frames.Count);
        }
    }
}
