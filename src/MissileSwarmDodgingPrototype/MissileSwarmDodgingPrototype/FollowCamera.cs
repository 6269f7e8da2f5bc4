/*
 * Trails a target point. Each Update moves the camera a tenth of the way toward the target plus a
 * fixed offset, then rebuilds a look-at view matrix with an extra roll. Callers set TargetPosition
 * each frame and read ViewMatrix, CameraPosition, CameraUp and CameraDirection for rendering.
 */
using System;
using Microsoft.Xna.Framework;

namespace MissileSwarmDodgingPrototype.World
{
    public class FollowCamera : SteeringObject
    {
        protected Matrix m_ViewMatrix;
        protected Vector3 m_TargetPosition;
        protected Vector3 m_TargetOffset;
        protected Vector3 m_CurrentCameraPosition;
        protected float m_Roll;
        public FollowCamera(Game game) : base(game)
        {
            m_ViewMatrix = Matrix.Identity;
            m_TargetPosition = Vector3.Zero;
            // The starting offset puts the camera 2500 up and 10000 along +Z from the target.
            m_TargetOffset = new Vector3(0, 2500, 10000);
            m_CurrentCameraPosition = m_TargetPosition + m_TargetOffset;
        }
        public Matrix ViewMatrix
        {
            get { return m_ViewMatrix; }
        }
        public Vector3 TargetPosition
        {
            get { return m_TargetPosition; }
            set { m_TargetPosition = value; }
        }
        public Vector3 TargetOffset
        {
            get { return m_TargetOffset; }
            set { m_TargetOffset = value; }
        }
        public Vector3 CameraPosition
        {
            get { return m_CurrentCameraPosition; }
        }
        public Vector3 CameraUp
        {
            get { return Vector3.Up; }
        }
        public Vector3 CameraDirection
        {
            get
            {
                // The direction comes from the offset, not the smoothed position; for the default
                // offset (0, 2500, 10000) it is about (0, -0.24, -0.97).
                Vector3 vec = -m_TargetOffset;
                vec.Normalize();
                return vec;
            }
        }
        public float Roll
        {
            get { return m_Roll; }
            set { m_Roll = value; }
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            // This is exponential smoothing. With a 1000-unit gap the camera closes 100 units now
            // and 90 on the next update, so it lags a moving target.
            m_CurrentCameraPosition += (m_TargetPosition + m_TargetOffset - m_CurrentCameraPosition) * 0.1f;
            // The roll is applied after the look-at transform, so it rotates the whole view about
            // the forward axis.
            m_ViewMatrix = Matrix.CreateLookAt(m_CurrentCameraPosition, m_TargetPosition, Vector3.Up) * Matrix.CreateFromAxisAngle(Vector3.Forward, m_Roll);
            base.Update(gameTime);
        }
    }
}
