using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Dodging = MissileSwarmDodgingPrototype;
using Swarm = MissileSwarmPrototype;

// The games share statics and one keyboard: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MissileSwarm.Tests
{
    // One of the two programs, as the tests drive it: its keys and where its counts are read.
    public class Prototype
    {
        public Func<Game> Start;
        public Func<Game, object> Ship;
        public Func<Game, int> Hits;
        public Func<int> Launched, Active;
        public Keys Up, Down, Left, Right, More, Less;

        /// <summary>
        /// Dodging reads hits from its ship and Swarm from a static on SeekerMissile; Swarm's ship
        /// is the first SteeringModel that is not a SeekerMissile.
        /// </summary>
        public static readonly Dictionary<string, Prototype> Named = new Dictionary<string, Prototype>
        {
            ["Dodging"] = new Prototype
            {
                Start = () => new Dodging.Game1(),
                Ship = game => game.Components.OfType<Dodging.World.PlayerShip>().First(),
                Hits = game => game.Components.OfType<Dodging.World.PlayerShip>().First().HitCount,
                Launched = () => Dodging.World.SeekerMissile.LaunchCount,
                Active = () => Dodging.World.SeekerMissile.ActiveCount,
                Up = Keys.W, Down = Keys.S, Left = Keys.A, Right = Keys.D, More = Keys.P, Less = Keys.O,
            },
            ["Swarm"] = new Prototype
            {
                Start = () => new Swarm.Game1(),
                Ship = game => game.Components.OfType<Swarm.World.SteeringModel>().First(c => !(c is Swarm.World.SeekerMissile)),
                Hits = game => Swarm.World.SeekerMissile.HitCount,
                Launched = () => Swarm.World.SeekerMissile.LaunchCount,
                Active = () => Swarm.World.SeekerMissile.ActiveCount,
                Up = Keys.Up, Down = Keys.Down, Left = Keys.Left, Right = Keys.Right, More = Keys.W, Less = Keys.Q,
            },
        };

        public Vector3 ShipPosition(Game game) { return Play.Position(Ship(game)); }
    }

    public static class Play
    {
        // Runs the game as its Program.Main does; frame(n) runs first in each frame's components, until it returns false.
        public static void Run(Game game, Func<int, bool> frame)
        {
            game.Components.Add(new Script(game, frame));
            // The game is disposed when Run returns or throws.
            using (game)
                game.Run();
        }

        class Script : GameComponent
        {
            readonly Func<int, bool> frame;
            int count;

            public Script(Game game, Func<int, bool> frame) : base(game) { this.frame = frame; }

            public override void Update(GameTime gameTime)
            {
                // count starts at 0, so the first Update passes frame 0.
                if (!frame(count++))
                    Game.Exit();
            }
        }

        // The key goes down and up through the window's entry: this frame sees it down.
        public static void Tap(Keys key)
        {
            Keyboard.Press(key, true);
            Keyboard.Press(key, false);
        }

        /// <summary>
        /// A release given here also waits for the next frame, like any other release.
        /// </summary>
        public static void Hold(bool down, params Keys[] keys)
        {
            foreach (Keys key in keys)
                Keyboard.Press(key, down);
        }

        /// <summary>
        /// Reads Position at run time, so it works on either program's ship or missile type.
        /// </summary>
        public static Vector3 Position(object steering) { return ((dynamic)steering).Position; }

        /// <summary>
        /// Finds only non-public instance fields declared on the object's own runtime type, not
        /// private ones of its base classes; for an unknown name GetField gives null and the call
        /// after it throws.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Hud covers the top-left text area; Screen is the whole 800 by 600 back buffer.
        /// </summary>
        public static readonly Rectangle Hud = new Rectangle(0, 0, 480, 170), Screen = new Rectangle(0, 0, 800, 600);
        /// <summary>
        /// Text counts any dark pixel, Trail the yellow or purple debug lines, Background only
        /// exact cornflower blue.
        /// </summary>
        public static bool Text(System.Drawing.Color c) { return c.R < 60 && c.G < 60 && c.B < 60; }
        public static bool Trail(System.Drawing.Color c) { return (c.R > 200 && c.G > 200 && c.B < 80) || (c.R > 100 && c.G < 40 && c.B > 100); }
        public static bool Background(System.Drawing.Color c) { return c.ToArgb() == System.Drawing.Color.CornflowerBlue.ToArgb(); }

        // How many pixels of the frame that the window shows match.
        public static int Count(Game game, Rectangle area, Func<System.Drawing.Color, bool> match)
        {
            // A script runs in Update, before its frame draws, so this buffer still holds the
            // previous frame's picture.
            Bitmap frame = ((IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice.BackBuffer;
            // The area must lie within the 800 by 600 buffer. Rows are copied one at a time
            // because Stride, the byte length of a row, can differ from the area's width times
            // four.
            BitmapData data = frame.LockBits(area, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] pixels = new int[area.Width * area.Height];
            for (int y = 0; y < area.Height; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * area.Width, area.Width);
            frame.UnlockBits(data);
            return pixels.Count(p => match(System.Drawing.Color.FromArgb(p)));
        }
    }
}
