/*
 * Point-mass steering. ApplySteeringForce caps a force, divides it by the mass and adds the result
 * to velocity. Update then adds the velocity to the position once per call, with no scaling by
 * elapsed time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MissileSwarmDodgingPrototype.World
{
    public class SteeringObject : GameComponent
    {
        protected float m_Mass;
        protected Vector3 m_Position;
        protected Vector3 m_Velocity;
        protected float m_MaxForce;
        protected float m_MaxSpeed;
        public SteeringObject(Game game)
            : base(game)
        {
            m_Mass = 10;
            m_Position = Vector3.Zero;
            m_Velocity = Vector3.Zero;
            m_MaxForce = 200;
            m_MaxSpeed = 100;
        }
        public Vector3 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }
        public Vector3 Velocity
        {
            get { return m_Velocity; }
        }
        /// <summary>
        /// Rescales the vector to length maxVal only when it is longer; shorter vectors, including
        /// zero, are returned unchanged.
        /// </summary>
        protected Vector3 Truncate(Vector3 inVec, float maxVal)
        {
            Vector3 result = inVec;
            if (result.Length() > maxVal)
            {
                result.Normalize();
                result *= maxVal;
            }
            return result;
        }
        public override void Initialize()
        {

            base.Initialize();
        }
        public void ApplySteeringForce(Vector3 steeringVector)
        {
            Vector3 steeringForce = steeringVector;
            steeringForce = Truncate(steeringForce, m_MaxForce);
            // With the defaults, force is capped at 200 and mass is 10, so one call changes
            // velocity by at most 20 before speed is capped at m_MaxSpeed.
            Vector3 acceleration = steeringForce / m_Mass;
            m_Velocity += acceleration;
            m_Velocity = Truncate(m_Velocity, m_MaxSpeed);
        }
        public override void Update(GameTime gameTime)
        {
            m_Position += m_Velocity;
            base.Update(gameTime);
        }
    }
}
