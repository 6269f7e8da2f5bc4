/*
 * Draws a textured quad that turns to face the camera, treating the texture as a grid of cells so
 * that one cell is shown at a time. Camera position, orientation, view and projection are static
 * and shared by every instance, so they are set once per frame before any billboard draws.
 * LoadGraphicsContent builds the vertex declaration on every load, and builds the four-vertex quad
 * and its indices only on a full load. LoadTexture loads the texture, the effect and the cell
 * size. Draw does nothing until both texture and effect are loaded; after that it rewrites the
 * quad's corners and texture coordinates and draws two triangles with the effect's first pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PrototypeHelperLibrary
{
    public class SimpleBillboard : DrawableGameComponent
    {
        /// <summary>
        /// Shared by all instances; Draw multiplies them after each billboard's own world matrix.
        /// </summary>
        static Matrix viewMatrix;
        static Matrix projectionMatrix;
        /// <summary>
        /// Camera data passed to Matrix.CreateBillboard; all three vectors stay at zero until
        /// SetCameraParameters is called.
        /// </summary>
        static Vector3 m_CameraPosition   = Vector3.Zero;
        static Vector3 m_CameraUp         = Vector3.Zero;
        static Vector3 m_CameraDir        = Vector3.Zero;
        
        Vector3 m_Position                = Vector3.Zero;
        /// <summary>
        /// Quad width and height in world units, centered on Position; the default is 500 by 500.
        /// </summary>
        Vector2 m_Dimensions              = new Vector2(500 , 500);
        /// <summary>
        /// Size of one texture cell as a fraction of the texture: 0.25 by 0.5 describes a grid of
        /// four columns and two rows.
        /// </summary>
        Vector2 m_NormalizedDimensions    = Vector2.One;
        /// <summary>
        /// Column and row of the cell to show, kept as floats and set through PatternX and
        /// PatternY.
        /// </summary>
        Vector2 m_PatternIndex            = Vector2.Zero;
        
        protected Effect    m_BillboardShader;
        protected Texture2D m_BillboardTexture;

        VertexDeclaration       m_VertexDeclaration;
        VertexPositionTexture[] m_Vertices;
        short[]                 m_Indices;


        public SimpleBillboard( Game game) : base(game)
        {
        }

        // ビュー行列を取得
        public static Matrix View
        {
            get { return viewMatrix; }
        }

        // プロジェクション行列を取得
        public static Matrix Projection
        {
            get { return projectionMatrix; }
        }

        // ビュー行列をセット
        public static void SetViewMatrix(Matrix view)
        {
            viewMatrix = view;
        }

        // プロジェクション行列をセット
        public static void SetProjectionMatrix(Matrix projection)
        {
            projectionMatrix = projection;
        }


        // Position
        public Vector3 Position
        {
            set { m_Position = value; }
            get { return m_Position; }
        }

        public Vector2 Dimensions
        {
            set { m_Dimensions = value; }
            get { return m_Dimensions; }
        }
        
        public float PatternX
        {
            set { m_PatternIndex.X = value; }
            get { return m_PatternIndex.X; }
        }

        public float PatternY
        {
            set { m_PatternIndex.Y = value; }
            get { return m_PatternIndex.Y; }
        }
        

        public static void SetCameraParameters( Vector3 pos , Vector3 up , Vector3 dir )
        {
            m_CameraPosition = pos;
            m_CameraUp = up;
            m_CameraDir = dir;
        }

        public override void Initialize()
        {
            base.Initialize();

        }

        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            // 頂点宣言はアンロードのたびに破棄するので、loadAllContent に関わらずここで初期化。
            IGraphicsDeviceService graphicsDeviceService =
                (IGraphicsDeviceService)Game.Services.GetService(typeof(IGraphicsDeviceService));

            m_VertexDeclaration = new VertexDeclaration(graphicsDeviceService.GraphicsDevice, VertexPositionTexture.VertexElements);
            

            // Every Draw replaces the positions and texture coordinates given here; what carries
            // over is the four-vertex layout and the index order.
            if (loadAllContent)
            {
                // 描画する４角形の頂点データの初期化
                m_Vertices = new VertexPositionTexture[4];

                // 左下
                m_Vertices[0] = new VertexPositionTexture(new Vector3( 0 , 0 , 0), new Vector2(1.0f, 1.0f));

                // 右下
                m_Vertices[1] = new VertexPositionTexture(new Vector3( 0 , 0 , 0), new Vector2(0.0f, 1.0f));

                // 右上
                m_Vertices[2] = new VertexPositionTexture(new Vector3( 0 , 0 , 0), new Vector2(0.0f, 0.0f));

                // 左上
                m_Vertices[3] = new VertexPositionTexture(new Vector3(0 ,0 ,0), new Vector2(1.0f, 0.0f));

                // The two triangles 0-1-2 and 2-3-0 share the diagonal from corner 0 to corner 2
                // and together cover the quad.
                m_Indices = new short[] { 0, 1, 2, 2, 3, 0 };
            }

            return;
        }

        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // 不要なアンロード処理の実装。

            if (m_VertexDeclaration != null)
            {
                m_VertexDeclaration.Dispose();
            }

            m_VertexDeclaration = null;

            base.UnloadGraphicsContent(unloadAllContent);

            // Vertices and indices are dropped only on a full unload, which matches
            // LoadGraphicsContent rebuilding them only on a full load.
            if (unloadAllContent == true)
            {
                m_Vertices = null;
                m_Indices = null;
            }
        }
        

        public void LoadTexture(ContentManager content, string texturePath, float normalizedWidth, float normalizedHeight)
        {
            m_BillboardTexture = content.Load<Texture2D>(texturePath);

            // The effect path is fixed, so every billboard uses the same shader whatever texture
            // it loads.
            m_BillboardShader = content.Load<Effect>("Content/Billboard/Particle");

            m_NormalizedDimensions = new Vector2(normalizedWidth, normalizedHeight);
        }

        public override void Draw(GameTime gameTime)
        {
            
            // Draw does nothing until LoadTexture has run, and it also needs LoadGraphicsContent
            // to have filled the vertex and index arrays.
            if (m_BillboardTexture != null && m_BillboardShader != null)
            {
                // 固定エフェクトによる描画開始処理
                m_BillboardShader.Begin();

                // 最初のパスによる描画開始
                m_BillboardShader.Techniques[0].Passes[0].Begin();
                
                // エフェクトパラメータへのテクスチャの設定
                m_BillboardShader.Parameters["baseTexture"].SetValue(m_BillboardTexture);

                // エフェクトパラメータへの行列の設定
                Matrix world         = Matrix.CreateBillboard(m_Position, m_CameraPosition, m_CameraUp, m_CameraDir);
                // XNA uses row vectors, so this product applies world, then view, then projection;
                // the result is uploaded with SetValueTranspose, so the effect receives the
                // transposed matrix.
                Matrix worldViewProj = world * viewMatrix * projectionMatrix;
                
                m_BillboardShader.Parameters["worldViewProj"].SetValueTranspose(worldViewProj );

                // パラメータ設定を頂点シェーダに反映させます。
                m_BillboardShader.CommitChanges();

                // 頂点宣言の設定＆画面への描画
                IGraphicsDeviceService graphicsDeviceService =
                    (IGraphicsDeviceService)Game.Services.GetService(typeof(IGraphicsDeviceService));

                GraphicsDevice graphicsDevice = graphicsDeviceService.GraphicsDevice;

                // テクスチャ座標を算出
                graphicsDevice.VertexDeclaration = m_VertexDeclaration;

                // Corners are built around the local origin, and the billboard matrix moves them
                // to Position and turns them toward the camera.
                Vector3 center = Vector3.Zero;//ビルボードの中心

                //(左下)
                m_Vertices[0].Position.X = center.X - m_Dimensions.X / 2;
                m_Vertices[0].Position.Y = center.Y - m_Dimensions.Y / 2;
                m_Vertices[0].Position.Z = center.Z;
                // With a cell size of 0.25 by 0.5 and pattern (2, 1), the cell spans U 0.5 to 0.75
                // and V 0.5 to 1.0. This lower-left corner takes U 0.75 and V 1.0, so the larger U
                // goes to the negative-X side and the larger V to the negative-Y side.
                m_Vertices[0].TextureCoordinate.X = m_NormalizedDimensions.X * m_PatternIndex.X             + m_NormalizedDimensions.X;
                m_Vertices[0].TextureCoordinate.Y = m_NormalizedDimensions.Y * m_PatternIndex.Y             + m_NormalizedDimensions.Y;
                //(右下)
                m_Vertices[1].Position.X = center.X + m_Dimensions.X / 2;
                m_Vertices[1].Position.Y = center.Y - m_Dimensions.Y / 2;
                m_Vertices[1].Position.Z = center.Z;
                m_Vertices[1].TextureCoordinate.X = m_NormalizedDimensions.X * m_PatternIndex.X;
                m_Vertices[1].TextureCoordinate.Y = m_NormalizedDimensions.Y * m_PatternIndex.Y             + m_NormalizedDimensions.Y;
                //(右上)
                m_Vertices[2].Position.X = center.X + m_Dimensions.X / 2;
                m_Vertices[2].Position.Y = center.Y + m_Dimensions.Y / 2;
                m_Vertices[2].Position.Z = center.Z;
                m_Vertices[2].TextureCoordinate.X = m_NormalizedDimensions.X * m_PatternIndex.X;
                m_Vertices[2].TextureCoordinate.Y = m_NormalizedDimensions.Y * m_PatternIndex.Y;
                //(左上)
                m_Vertices[3].Position.X = center.X - m_Dimensions.X / 2;
                m_Vertices[3].Position.Y = center.Y + m_Dimensions.Y / 2;
                m_Vertices[3].Position.Z = center.Z;
                m_Vertices[3].TextureCoordinate.X = m_NormalizedDimensions.X * m_PatternIndex.X             + m_NormalizedDimensions.X;
                m_Vertices[3].TextureCoordinate.Y = m_NormalizedDimensions.Y * m_PatternIndex.Y;

                // Four vertices and six indices make two triangles.
                graphicsDevice.DrawUserIndexedPrimitives( PrimitiveType.TriangleList, m_Vertices, 0, 4, m_Indices, 0, 2);

                // 最初のパスによる描画終了
                m_BillboardShader.Techniques[0].Passes[0].End();

                // 固定エフェクトによる描画終了
                m_BillboardShader.End();
            }

            base.Draw(gameTime);
        }


        // 更新処理
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
