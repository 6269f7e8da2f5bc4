/*
 * Draws a loaded model at a position, rotation and uniform scale, using view and projection
 * matrices that are static and shared by every instance. LoadModel must be called before anything
 * can appear; until then Draw skips the model. Each Draw rebuilds every mesh's world matrix from
 * the model's absolute bone transforms and the current pose fields, and turns on default lighting
 * for each mesh.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PrototypeHelperLibrary
{
    public class SimpleModel : DrawableGameComponent
    {
        Model myModel;

        static Matrix viewMatrix;
        static Matrix projectionMatrix;

        Vector3 modelPosition = Vector3.Zero;
        /// <summary>
        /// Euler angles in radians, as taken by Matrix.CreateRotationX, CreateRotationY and
        /// CreateRotationZ.
        /// </summary>
        Vector3 modelRotation = Vector3.Zero;
        float modelScale = 1.0f;

        public SimpleModel(Game game) : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        // ロード処理
        public void LoadModel(ContentManager content, string modelPath)
        {
            // モデルの読み込み
            myModel = content.Load<Model>(modelPath);
        }


        // 更新処理
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public Vector3 Position
        {
            set { modelPosition = value; }
            get { return modelPosition; }
        }

        public Vector3 Rotation
        {
            set { modelRotation = value; }
            get { return modelRotation; }
        }

        public float RotationX
        {
            set { modelRotation.X = value; }
            get { return modelRotation.X; }
        }

        public float RotationY
        {
            set { modelRotation.Y = value; }
            get { return modelRotation.Y; }
        }

        public float RotationZ
        {
            set { modelRotation.Z = value; }
            get { return modelRotation.Z; }
        }

        public float Scale
        {
            set { modelScale = value; }
            get { return modelScale; }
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

        public override void Draw(GameTime gameTime)
        {
            if (myModel != null)
            {

                // モデルの姿勢行列を取得
                Matrix[] myBones = new Matrix[myModel.Bones.Count];
                // Absolute transforms fold each bone's parents into its matrix, so meshes attached
                // to child bones keep their place within the model.
                myModel.CopyAbsoluteBoneTransformsTo(myBones);

                // モデルのDraw
                foreach (ModelMesh myMesh in myModel.Meshes)
                {
                    // The loop variable is typed BasicEffect, so a mesh whose effect is of another
                    // type throws an InvalidCastException here.
                    foreach (BasicEffect myEffect in myMesh.Effects)
                    {
                        myEffect.EnableDefaultLighting();
                        // With XNA's row vectors the factors apply from left to right: the bone
                        // transform, then rotation about Y, Z and X in that order, then scale,
                        // then translation to Position. For example, a model with Position (10, 0,
                        // 0) and Scale 2 is scaled about its own origin before it is moved, so
                        // that origin ends up at X = 10.
                        myEffect.World = myBones[myMesh.ParentBone.Index] *
                            Matrix.CreateRotationY(modelRotation.Y) *
                            Matrix.CreateRotationZ(modelRotation.Z) *
                            Matrix.CreateRotationX(modelRotation.X) *
                            Matrix.CreateScale(modelScale) *
                            Matrix.CreateTranslation(modelPosition);

                        myEffect.View = viewMatrix;
                        myEffect.Projection = projectionMatrix;
                    }

                    myMesh.Draw();
                }
            }

            base.Update(gameTime);
        }
    }
}
