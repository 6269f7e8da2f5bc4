// A plain stand-in for the XNA Framework 1.0's renderer (Microsoft.Xna.Framework.Graphics), which can't be had here:
// only the members that this repo's files call. It clears, draws text and draws line lists through the
// active BasicEffect; triangles (models and billboards, whose art is blank) are taken and not drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public enum PrimitiveType { LineList, TriangleList }
    public enum CullMode { None, CullCounterClockwiseFace }
    public enum TextureAddressMode { Clamp }
    public enum ResourceUsage { None }
    public enum ResourceManagementMode { Automatic }
    public enum SpriteEffects { None }

    public struct Viewport
    {
        public int Width, Height;
    }

    public class RenderState
    {
        public bool AlphaBlendEnable, AlphaTestEnable, DepthBufferEnable;
        public CullMode CullMode;
    }

    public class SamplerState
    {
        public TextureAddressMode AddressU, AddressV;
    }

    public class SamplerStateCollection
    {
        readonly SamplerState[] states = Enumerable.Range(0, 16).Select(i => new SamplerState()).ToArray();

        public SamplerState this[int index] { get { return states[index]; } }
    }

    public class GraphicsDevice
    {
        internal readonly Bitmap BackBuffer = new Bitmap(800, 600);
        readonly System.Drawing.Graphics canvas;
        readonly Dictionary<System.Drawing.Color, Pen> pens = new Dictionary<System.Drawing.Color, Pen>();

        internal GraphicsDevice() { canvas = System.Drawing.Graphics.FromImage(BackBuffer); }

        public Viewport Viewport { get { return new Viewport { Width = BackBuffer.Width, Height = BackBuffer.Height }; } }
        public RenderState RenderState { get; } = new RenderState();
        public SamplerStateCollection SamplerStates { get; } = new SamplerStateCollection();
        public VertexDeclaration VertexDeclaration { get; set; }

        public void Clear(Color color) { canvas.Clear(color.Value); }

        internal void DrawString(string text, Font font, Color color, Vector2 position)
        {
            using (Brush brush = new SolidBrush(color.Value))
                canvas.DrawString(text, font, brush, position.X, position.Y);
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount)
        {
            VertexPositionColor[] vertices = vertexData as VertexPositionColor[];
            BasicEffect effect = Effect.Active as BasicEffect;
            if (primitiveType != PrimitiveType.LineList || vertices == null || effect == null)
                return;

            Matrix transform = effect.World * effect.View * effect.Projection;
            for (int i = 0; i < primitiveCount; i++)
            {
                VertexPositionColor a = vertices[vertexOffset + indexData[indexOffset + 2 * i]];
                VertexPositionColor b = vertices[vertexOffset + indexData[indexOffset + 2 * i + 1]];
                float[] p = transform.Clip(a.Position), q = transform.Clip(b.Position);
                // Keep the part in front of the near plane (clip z >= 0).
                if (p[2] < 0 && q[2] < 0)
                    continue;
                if (p[2] < 0 || q[2] < 0)
                {
                    float t = p[2] / (p[2] - q[2]);
                    float[] cut = p.Select((v, k) => v + (q[k] - v) * t).ToArray();
                    if (p[2] < 0) p = cut; else q = cut;
                }
                PointF from = ToScreen(p), to = ToScreen(q);
                if (Math.Abs(from.X) + Math.Abs(from.Y) + Math.Abs(to.X) + Math.Abs(to.Y) < 1e6f)
                    canvas.DrawLine(PenOf(a.Color.Value), from, to);
            }
        }

        PointF ToScreen(float[] clip)
        {
            return new PointF((clip[0] / clip[3] + 1) * BackBuffer.Width / 2, (1 - clip[1] / clip[3]) * BackBuffer.Height / 2);
        }

        Pen PenOf(System.Drawing.Color color)
        {
            Pen pen;
            if (!pens.TryGetValue(color, out pen))
                pens[color] = pen = new Pen(color);
            return pen;
        }
    }

    public struct VertexElement { }

    public class VertexDeclaration : IDisposable
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }
        public void Dispose() { }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;
        public static readonly VertexElement[] VertexElements = new VertexElement[2];
        public const int SizeInBytes = 16;

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position; Color = color;
        }
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;
        public static readonly VertexElement[] VertexElements = new VertexElement[2];

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position; TextureCoordinate = textureCoordinate;
        }
    }

    public class VertexBuffer : IDisposable
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, ResourceUsage usage, ResourceManagementMode resourceManagementMode) { }
        /// <summary>
        /// SetData ignores its array here, while XNA copies the data into the buffer.
        /// </summary>
        public void SetData<T>(T[] data) { }
        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }

    public class Texture2D { }

    public class EffectPool { }

    public class EffectPass
    {
        /// <summary>
        /// Begin does nothing here; in XNA it sets the pass's shaders and render states on the
        /// device.
        /// </summary>
        public void Begin() { }
        public void End() { }
    }

    public class EffectTechnique
    {
        public EffectPass[] Passes;
    }

    public class EffectParameter
    {
        internal object Value;

        public void SetValue(Texture2D value) { Value = value; }
        /// <summary>
        /// Stores the matrix as given, while XNA transposes it before setting the parameter.
        /// </summary>
        public void SetValueTranspose(Matrix value) { Value = value; }
    }

    public class Effect
    {
        // The effect between Begin and End: the one that DrawUserIndexedPrimitives draws through.
        internal static Effect Active;

        internal Effect(IEnumerable<string> parameters, IEnumerable<int> passesPerTechnique)
        {
            Parameters = parameters.ToDictionary(name => name, name => new EffectParameter());
            Techniques = passesPerTechnique.Select(n => new EffectTechnique { Passes = Enumerable.Range(0, n).Select(i => new EffectPass()).ToArray() }).ToArray();
        }

        public Dictionary<string, EffectParameter> Parameters { get; private set; }
        public EffectTechnique[] Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get { return Techniques[0]; } }

        public void Begin() { Active = this; }
        public void End() { Active = null; }
        public void CommitChanges() { }
    }

    public class BasicEffect : Effect
    {
        public Matrix World = Matrix.Identity, View = Matrix.Identity, Projection = Matrix.Identity;
        public Vector3 DiffuseColor;
        public bool VertexColorEnabled;

        public BasicEffect(GraphicsDevice graphicsDevice, EffectPool effectPool) : base(new string[0], new[] { 1 }) { }

        /// <summary>
        /// Does nothing here; XNA turns on the effect's default lights.
        /// </summary>
        public void EnableDefaultLighting() { }
    }

    public class SpriteFont
    {
        internal Font Font;

        public int LineSpacing { get { return Font.Height; } }
    }

    public class SpriteBatch
    {
        readonly GraphicsDevice device;

        public SpriteBatch(GraphicsDevice graphicsDevice) { device = graphicsDevice; }

        public void Begin() { }
        public void End() { }

        /// <summary>
        /// Rotation, origin, scale, effects and layer depth are ignored here; XNA's SpriteBatch
        /// applies them.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            device.DrawString(text, spriteFont.Font, color, position);
        }
    }

    // The placeholder model has no bones and no meshes.
    public class Model
    {
        public List<ModelBone> Bones { get; } = new List<ModelBone>();
        public List<ModelMesh> Meshes { get; } = new List<ModelMesh>();

        /// <summary>
        /// Leaves the array untouched, where XNA fills it with each bone's absolute transform.
        /// </summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms) { }
    }

    public class ModelBone
    {
        public int Index;
    }

    public class ModelMesh
    {
        public ModelBone ParentBone;
        public List<Effect> Effects = new List<Effect>();

        public void Draw() { }
    }
}
