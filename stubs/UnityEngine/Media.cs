// Stand-in for the Unity engine: the GUI, textures, the intro movie, sound and web requests. Movies and
// sounds play for the length the scene gives, in game time; web requests are real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyle
    {
        public TextAnchor alignment;
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static GUISkin skin = new GUISkin();

        public static void Label(Rect position, string text) => Draw("label", position, text);
        /// <summary>
        /// The style is ignored and the text is recorded as a plain label; in Unity the style sets
        /// how the label is drawn.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Draw("label", position, text);
        /// <summary>
        /// Records the texture's name instead of drawing the image, as Unity's Box does.
        /// </summary>
        public static void Box(Rect position, Texture image) => Draw("box", position, image ? image.name : "");

        /// <summary>True when mouse button 0 is released inside the button in this frame.</summary>
        public static bool Button(Rect position, string text) =>
            Draw("button", position, text).Contains(Input.mousePosition) && Input.GetMouseButtonUp(0);

        // GUI rects count from the top left through GUI.matrix; the record is in screen pixels from the bottom left.
        static Rect Draw(string kind, Rect r, string text)
        {
            Vector3 a = matrix.MultiplyPoint(new Vector3(r.x, r.y, 0)), b = matrix.MultiplyPoint(new Vector3(r.xMax, r.yMax, 0));
            float x = Math.Min(a.x, b.x), y = Screen.height - Math.Max(a.y, b.y);
            var screen = new Rect(x, y, Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
            Engine.Drawn.Add($"{kind} \"{text}\" at x {screen.x:0}-{screen.xMax:0}, y {screen.y:0}-{screen.yMax:0}");
            return screen;
        }
    }

    public class Texture : Object { }

    public class MovieTexture : Texture
    {
        public float duration;
        float startedAt = float.NegativeInfinity;
        public void Play() => startedAt = Time.time;
        public bool isPlaying => Time.time < startedAt + duration;
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        float startedAt = float.NegativeInfinity;
        public void Play() => startedAt = Time.time;
        public bool isPlaying => clip != null && Time.time < startedAt + clip.length;

        /// <summary>
        /// Prints the clip name and volume instead of playing the clip, and the position is
        /// ignored; Unity plays the clip at that point in the world.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) =>
            Console.WriteLine($"sound \"{clip.name}\" at volume {volume:0.00}");
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    /// <summary>A GET, or a POST of the form, in the background; the usual http_proxy setting applies.</summary>
    public class WWW
    {
        readonly Task task;
        byte[] data;
        long received, length = -1;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            task = Task.Run(() => Fetch(url, form));
        }

        async Task Fetch(string url, WWWForm form)
        {
            try
            {
                using (var client = new HttpClient())
                using (HttpResponseMessage response = form == null
                           ? await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead)
                           : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
                        return;
                    }
                    length = response.Content.Headers.ContentLength ?? -1;
                    var buffer = new MemoryStream();
                    var chunk = new byte[8192];
                    Stream stream = await response.Content.ReadAsStreamAsync();
                    for (int n; (n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0; received += n)
                        buffer.Write(chunk, 0, n);
                    data = buffer.ToArray();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public bool isDone => task.IsCompleted;
        public string error { get; private set; }
        public byte[] bytes => data ?? new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public float progress => isDone ? 1 : length > 0 ? (float)received / length : 0;

        /// <summary>A coroutine waiting on the request: the frame waits for the network, so game time does not run on.</summary>
        internal bool Wait()
        {
            task.Wait(TimeSpan.FromSeconds(30));
            return isDone;
        }
    }
}

namespace UnityScript.Lang
{
    public static class Extensions
    {
        public static int get_length(string s) => s.Length;
    }

    public static class UnityBuiltins
    {
        public static int parseInt(string value) => int.Parse(value);
    }
}
