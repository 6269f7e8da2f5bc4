/*
 * Collects colored line segments during a frame and draws them all at once as a line list through
 * a vertex-colored BasicEffect. Segments can be queued with either Draw overload at any time,
 * since the queue exists from type initialization. LoadResources must run before DrawLines or
 * either matrix setter, because those use the effect and vertex declaration it creates. DrawLines
 * turns every queued segment into two vertices, issues one indexed line-list draw per effect pass,
 * then empties the queue so each frame starts fresh. Turning Visible off skips the drawing but
 * still clears the queue.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PrototypeHelperLibrary
{
    public static class DebugLine
    {
        static bool m_bVisible = true;

        /// <summary>
        /// One queued segment; both of its vertices get the same color in DrawLines, so a line is
        /// drawn in one solid color.
        /// </summary>
        class LineData
        {
            public Vector3 p1;
            public Vector3 p2;
            public Color color;

            public LineData(Vector3 _p1, Vector3 _p2, Color _color)
            {
                p1 = _p1;
                p2 = _p2;
                color = _color;
            }
        }

        /// <summary>
        /// Segments for the current frame, filled by Draw and emptied at the end of every DrawLines
        /// call.
        /// </summary>
        static List<LineData> m_LineList = new List<LineData>(64);
        
        static BasicEffect          m_BasicEffect;
        static VertexDeclaration    m_VertexDeclaration;

        static VertexPositionColor[] m_PointList;
        static VertexBuffer m_VertexBuffer;

        static short[] m_LineListIndices;

        public static bool Visible { get { return m_bVisible; } set { m_bVisible = value; } }

        public static void LoadResources(GraphicsDeviceManager graphics)
        {
            m_VertexDeclaration = new VertexDeclaration(graphics.GraphicsDevice, VertexPositionColor.VertexElements);
            
            m_BasicEffect = new BasicEffect(graphics.GraphicsDevice, null);
            // With identity view and projection, positions go straight into clip space, so until
            // the setters are called lines are placed in the -1 to 1 range across the screen.
            m_BasicEffect.DiffuseColor = new Vector3(1, 1, 1);
            m_BasicEffect.View = Matrix.Identity;
            m_BasicEffect.Projection = Matrix.Identity;
            m_BasicEffect.VertexColorEnabled = true;
               
        }

        // ビュー行列をセット
        public static void SetViewMatrix(Matrix viewMatrix)
        {
            m_BasicEffect.View = viewMatrix;
        }

        // プロジェクション行列をセット
        public static void SetProjectionMatrix(Matrix projectionMatrix)
        {
            m_BasicEffect.Projection = projectionMatrix;
        }


        // 線の描画を登録する。(2D平面版)
        public static void Draw(Vector2 p1, Vector2 p2, Color lineColor)
        {
            // The 2D overload places both ends on the Z = 0 plane.
            m_LineList.Add(new LineData(new Vector3(p1, 0), new Vector3(p2, 0), lineColor));
        }

        // 線の描画を登録する。(3D空間版)
        public static void Draw(Vector3 p1, Vector3 p2, Color lineColor)
        {
            m_LineList.Add(new LineData(p1, p2, lineColor));
        }


        // 登録した線を描画する。
        public static void DrawLines(GraphicsDeviceManager graphics )
        {
            // m_bVisibleがfalseの間は描画コードを通らないことで表示する処理を動かないようにし、
            // コード自体をコメントアウトしないでも見えなくする事を可能にしています。
            if (m_bVisible)
            {
                // 頂点フォーマットをセットする。
                graphics.GraphicsDevice.VertexDeclaration = m_VertexDeclaration;

                // 登録した線がある時
                if (m_LineList.Count > 0)
                {
                    // Two vertices per segment in queue order: segment i owns vertices 2i and
                    // 2i+1, so 3 segments give an array of 6 entries.
                    m_PointList = new VertexPositionColor[m_LineList.Count * 2];
                    int count = 0;
                    // 登録された数だけループ
                    for (int i = 0; i < m_LineList.Count; i++)
                    {
                        // 点を作成する
                        m_PointList[count] = new VertexPositionColor(m_LineList[i].p1, m_LineList[i].color);
                        count++;
                        m_PointList[count] = new VertexPositionColor(m_LineList[i].p2, m_LineList[i].color);
                        count++;
                    }

                    // The previous frame's buffer is disposed before a new one, sized to exactly
                    // this frame's points, is created and filled.
                    if (m_VertexBuffer != null)
                        m_VertexBuffer.Dispose();
                    m_VertexBuffer = new VertexBuffer(graphics.GraphicsDevice, VertexPositionColor.SizeInBytes * m_PointList.Length, ResourceUsage.None, ResourceManagementMode.Automatic);
                    m_VertexBuffer.SetData<VertexPositionColor>(m_PointList);

                    // Identity indices 0 to 2n-1 pair consecutive vertices into lines; the short
                    // cast keeps the values correct up to 16383 segments.
                    m_LineListIndices = new short[m_LineList.Count * 2];
                    for (int i = 0; i < m_LineList.Count * 2; i++)
                    {
                        m_LineListIndices[i] = (short)i;
                    }                    
               
                    // The effect is begun before its passes and ended after them, and each pass
                    // wraps its own draw call.
                    m_BasicEffect.Begin();

                    foreach (EffectPass pass in m_BasicEffect.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        // The primitive count is the number of segments: 3 segments give 6
                        // vertices, 6 indices and 3 lines.
                        graphics.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.LineList, m_PointList, 0, m_LineList.Count*2,m_LineListIndices,0, m_LineList.Count);

                        pass.End();
                    }

                    m_BasicEffect.End();
                }
            }

            // 格納している線のデータをクリアする
            m_LineList.Clear();
        }

    }
}
