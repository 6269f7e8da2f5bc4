// A plain stand-in for the XNA Framework 1.0 (Microsoft.Xna.Framework), which can't be had here:
// only the members that this repo's files call. The math, the game loop and the components do real work;
// the game runs in a Windows Forms window.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Keyboard = Microsoft.Xna.Framework.Input.Keyboard;

namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y)
        {
            X = x; Y = y;
        }

        public static Vector2 Zero { get { return new Vector2(0, 0); } }
        public static Vector2 One { get { return new Vector2(1, 1); } }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }

        public Vector3(Vector2 value, float z) : this(value.X, value.Y, z) { }

        public static Vector3 Zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Forward { get { return new Vector3(0, 0, -1); } }

        public float Length() { return (float)Math.Sqrt(Dot(this, this)); }
        public void Normalize() { this = this / Length(); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).Length(); }

        internal static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        internal static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
        internal static Vector3 Normal(Vector3 v) { v.Normalize(); return v; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
        public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.X * f, v.Y * f, v.Z * f); }
        public static Vector3 operator *(float f, Vector3 v) { return v * f; }
        public static Vector3 operator /(Vector3 v, float f) { return new Vector3(v.X / f, v.Y / f, v.Z / f); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
    }

    // Row vectors, right-handed, as in XNA: v * World * View * Projection.
    public struct Matrix
    {
        internal float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        float[] Cells { get { return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 }; } }

        static Matrix Of(params float[] m)
        {
            return new Matrix { M11 = m[0], M12 = m[1], M13 = m[2], M14 = m[3], M21 = m[4], M22 = m[5], M23 = m[6], M24 = m[7],
                                M31 = m[8], M32 = m[9], M33 = m[10], M34 = m[11], M41 = m[12], M42 = m[13], M43 = m[14], M44 = m[15] };
        }

        public static Matrix Identity { get { return CreateScale(1); } }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            float[] x = a.Cells, y = b.Cells, r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return Of(r);
        }

        // (v, 1) * this: the clip-space x, y, z, w.
        internal float[] Clip(Vector3 v)
        {
            return new[] { v.X * M11 + v.Y * M21 + v.Z * M31 + M41, v.X * M12 + v.Y * M22 + v.Z * M32 + M42,
                           v.X * M13 + v.Y * M23 + v.Z * M33 + M43, v.X * M14 + v.Y * M24 + v.Z * M34 + M44 };
        }

        public static Matrix CreateScale(float s) { return Of(s, 0, 0, 0, 0, s, 0, 0, 0, 0, s, 0, 0, 0, 0, 1); }
        public static Matrix CreateTranslation(Vector3 p) { return Of(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, p.X, p.Y, p.Z, 1); }

        public static Matrix CreateRotationX(float a)
        {
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
            return Of(1, 0, 0, 0, 0, c, s, 0, 0, -s, c, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateRotationY(float a)
        {
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
            return Of(c, 0, -s, 0, 0, 1, 0, 0, s, 0, c, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateRotationZ(float a)
        {
            return CreateFromAxisAngle(new Vector3(0, 0, 1), a);
        }

        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float x = axis.X, y = axis.Y, z = axis.Z, c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1 - c;
            return Of(x * x * t + c, x * y * t + z * s, x * z * t - y * s, 0,
                      x * y * t - z * s, y * y * t + c, y * z * t + x * s, 0,
                      x * z * t + y * s, y * z * t - x * s, z * z * t + c, 0,
                      0, 0, 0, 1);
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Vector3.Normal(cameraPosition - cameraTarget);
            Vector3 x = Vector3.Normal(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return Of(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                      -Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1);
        }

        /// <summary>
        /// No arguments are checked here. XNA throws ArgumentOutOfRangeException for a field of
        /// view outside (0, π), a non-positive near or far distance, or a near distance not below
        /// the far one.
        /// </summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            float h = 1 / (float)Math.Tan(fieldOfView / 2), d = nearPlaneDistance - farPlaneDistance;
            return Of(h / aspectRatio, 0, 0, 0, 0, h, 0, 0, 0, 0, farPlaneDistance / d, -1, 0, 0, nearPlaneDistance * farPlaneDistance / d, 0);
        }

        public static Matrix CreateBillboard(Vector3 objectPosition, Vector3 cameraPosition, Vector3 cameraUpVector, Vector3? cameraForwardVector)
        {
            Vector3 z = objectPosition - cameraPosition;
            z = z.Length() < 0.0001f ? -(cameraForwardVector ?? Vector3.Forward) : Vector3.Normal(z);
            Vector3 x = Vector3.Normal(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return Of(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, objectPosition.X, objectPosition.Y, objectPosition.Z, 1);
        }
    }

    public static class MathHelper
    {
        public const float PiOver4 = (float)(Math.PI / 4);
        public static float ToRadians(float degrees) { return (float)(degrees * Math.PI / 180); }
    }

    public struct Color
    {
        internal System.Drawing.Color Value;

        Color(System.Drawing.Color value) { Value = value; }

        public static Color Black { get { return new Color(System.Drawing.Color.Black); } }
        public static Color Yellow { get { return new Color(System.Drawing.Color.Yellow); } }
        public static Color Purple { get { return new Color(System.Drawing.Color.Purple); } }
        public static Color CornflowerBlue { get { return new Color(System.Drawing.Color.CornflowerBlue); } }
    }

    public enum PlayerIndex { One }

    public class GameTime
    {
        internal GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
    }

    public class GameServiceContainer : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider) { services.Add(type, provider); }

        public object GetService(Type type)
        {
            object provider;
            return services.TryGetValue(type, out provider) ? provider : null;
        }
    }

    public class GameComponent
    {
        public GameComponent(Game game) { Game = game; }

        public Game Game { get; private set; }
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { }

        public override void Initialize() { LoadGraphicsContent(true); }
        internal void Unload() { UnloadGraphicsContent(true); }
        protected virtual void LoadGraphicsContent(bool loadAllContent) { }
        protected virtual void UnloadGraphicsContent(bool unloadAllContent) { }
        public virtual void Draw(GameTime gameTime) { }
    }

    // A component added once the game has started is initialized at once.
    public class GameComponentCollection : Collection<GameComponent>
    {
        internal bool Started;

        protected override void InsertItem(int index, GameComponent item)
        {
            base.InsertItem(index, item);
            if (Started)
                item.Initialize();
        }
    }

    public class GraphicsDeviceManager : IGraphicsDeviceService
    {
        public GraphicsDeviceManager(Game game)
        {
            // The device is made when the manager is built. In XNA the manager creates it only
            // when the game starts running, so GraphicsDevice is null before Run.
            GraphicsDevice = new GraphicsDevice();
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
    }

    public class Game : IDisposable
    {
        bool m_bExiting;

        /// <summary>
        /// IsFixedTimeStep starts false and Run never reads it. In XNA it defaults to true, and
        /// then Update is called on a fixed 1/60-second step with ElapsedGameTime equal to that
        /// step. Here every frame gets the measured time since the previous one.
        /// </summary>
        public bool IsFixedTimeStep { get; set; }
        public GameServiceContainer Services { get; } = new GameServiceContainer();
        public GameComponentCollection Components { get; } = new GameComponentCollection();

        // Opens the 800x600 window and runs the game in it, about 60 frames a second, until Exit; then unloads the graphics content.
        public void Run()
        {
            GraphicsDevice device = ((IGraphicsDeviceService)Services.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            using (Form window = new Form { Text = GetType().Assembly.GetName().Name, ClientSize = device.BackBuffer.Size, KeyPreview = true })
            {
                window.KeyDown += (sender, e) => Keyboard.Press((Keys)e.KeyCode, true);
                window.KeyUp += (sender, e) => Keyboard.Press((Keys)e.KeyCode, false);
                window.FormClosed += (sender, e) => Exit();
                window.Show();
                Initialize();

                Stopwatch clock = Stopwatch.StartNew();
                TimeSpan last = TimeSpan.Zero;
                while (!m_bExiting)
                {
                    Keyboard.NextFrame();
                    Application.DoEvents();
                    TimeSpan now = clock.Elapsed;
                    GameTime gameTime = new GameTime(now, now - last);
                    last = now;
                    Update(gameTime);
                    Draw(gameTime);
                    using (System.Drawing.Graphics screen = window.CreateGraphics())
                        screen.DrawImageUnscaled(device.BackBuffer, 0, 0);
                    Thread.Sleep(Math.Max(0, 16 - (int)(clock.Elapsed - now).TotalMilliseconds));
                }
                UnloadGraphicsContent(true);
                foreach (DrawableGameComponent component in Components.OfType<DrawableGameComponent>().ToArray())
                    component.Unload();
            }
        }

        public void Exit() { m_bExiting = true; }
        /// <summary>
        /// Dispose does nothing here. XNA's Game.Dispose also disposes the components and the
        /// graphics device.
        /// </summary>
        public void Dispose() { }

        protected virtual void Initialize()
        {
            Components.Started = true;
            foreach (GameComponent component in Components.ToArray())
                component.Initialize();
            LoadGraphicsContent(true);
        }

        protected virtual void LoadGraphicsContent(bool loadAllContent) { }
        protected virtual void UnloadGraphicsContent(bool unloadAllContent) { }

        // Components come and go during a frame: each frame goes over a copy.
        protected virtual void Update(GameTime gameTime)
        {
            // Every component is updated in the order it was added. XNA skips components whose
            // Enabled is false and sorts the rest by UpdateOrder.
            foreach (GameComponent component in Components.ToArray())
                component.Update(gameTime);
        }

        protected virtual void Draw(GameTime gameTime)
        {
            // Every drawable component is drawn in the order it was added. XNA skips components
            // whose Visible is false and sorts the rest by DrawOrder.
            foreach (DrawableGameComponent component in Components.OfType<DrawableGameComponent>().ToArray())
                component.Draw(gameTime);
        }
    }
}
