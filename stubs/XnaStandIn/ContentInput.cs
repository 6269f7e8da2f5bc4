// A plain stand-in for the XNA Framework 1.0's content loading and input (Microsoft.Xna.Framework.Content, .Input),
// which can't be had here: only the members that this repo's files call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    // Loads an asset by name ('\' or '/') from the program's folder, whatever its file's extension; one object a name.
    public class ContentManager
    {
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) { }

        public T Load<T>(string assetName)
        {
            string name = assetName.Replace('\\', '/');
            object asset;
            if (!loaded.TryGetValue(name, out asset))
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), folder = Path.GetDirectoryName(path);
                string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                if (file == null)
                    throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");
                loaded[name] = asset = Read(typeof(T), File.ReadAllText(file));
            }
            return (T)asset;
        }

        static object Read(Type type, string text)
        {
            if (type == typeof(SpriteFont))
                return new SpriteFont { Font = new Font(Regex.Match(text, "<FontName>(.*?)</FontName>").Groups[1].Value,
                                                        float.Parse(Regex.Match(text, "<Size>(.*?)</Size>").Groups[1].Value)) };
            if (type == typeof(Effect))
                return new Effect(Regex.Matches(text, @"^\s*(?:float\w*|texture|sampler)\s+(\w+)\s*[;=]", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value),
                                  Regex.Split(text, @"\btechnique\b").Skip(1).Select(technique => Regex.Matches(technique, @"\bpass\s+\w+").Count));
            return Activator.CreateInstance(type);
        }

        public void Unload() { loaded.Clear(); }
    }
}

namespace Microsoft.Xna.Framework.Input
{
    // XNA's key values are the Windows key codes.
    public enum Keys { Escape = 27, Left = 37, Up = 38, Right = 39, Down = 40, A = 65, D = 68, O = 79, P = 80, Q = 81, S = 83, W = 87, F1 = 112 }

    public enum ButtonState { Released, Pressed }

    public struct KeyboardState
    {
        readonly Keys[] down;

        internal KeyboardState(Keys[] keysDown) { down = keysDown; }

        public bool IsKeyDown(Keys key) { return Array.IndexOf(down, key) >= 0; }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    public static class Keyboard
    {
        static readonly HashSet<Keys> down = new HashSet<Keys>(), released = new HashSet<Keys>();

        public static KeyboardState GetState() { return new KeyboardState(down.ToArray()); }

        // The window's key events come in here. A release waits for the next frame, so that a short tap is seen once.
        internal static void Press(Keys key, bool isDown)
        {
            if (isDown) { down.Add(key); released.Remove(key); } else released.Add(key);
        }

        internal static void NextFrame()
        {
            down.ExceptWith(released);
            released.Clear();
        }
    }

    // No pad is connected here.
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }
    }

    public struct GamePadState
    {
        public GamePadButtons Buttons { get { return new GamePadButtons(); } }
    }

    public struct GamePadButtons
    {
        public ButtonState Back { get { return ButtonState.Released; } }
    }
}
