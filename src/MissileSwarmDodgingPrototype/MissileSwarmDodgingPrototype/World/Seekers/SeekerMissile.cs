/*
 * Seeker missile that steers toward its target ship, attempts a hit once within 1000 units and
 * leaves a trail of past positions. It removes itself when its 15-second lifetime runs out or a
 * hit lands. Setting Target registers the missile with the ship, which creates its dodge
 * indicator. The static counters track missiles created and still active across all instances.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PrototypeHelperLibrary;
using Microsoft.Xna.Framework.Graphics;

namespace MissileSwarmDodgingPrototype.World
{
    public class SeekerMissile : SteeringModel
    {
        protected const float POINTS_PER_SECOND = 500;
        protected static int m_LaunchCount;
        protected static int m_ActiveCount;
        protected PlayerShip m_Target;
        protected float m_LifeTime;
        protected bool m_bDodged;
        protected List<Vector3> m_OldPositionList;
        protected float m_LastPointTime;
        protected float m_SecondsPerPoint;

        public SeekerMissile(Game game) : base(game)
        {
            m_Target = null;
            m_MaxSpeed = 250.0f;
            m_LifeTime = 15.0f;
            m_bDodged = false;
            m_LastPointTime = 0;
            // Spreading 15 s over 500 points gives one trail point every 0.03 s, and the list is
            // presized for 7500 entries.
            m_SecondsPerPoint = m_LifeTime / POINTS_PER_SECOND;
            m_OldPositionList = new List<Vector3>((int)(m_LifeTime * POINTS_PER_SECOND));
            m_LaunchCount++;
            m_ActiveCount++;
        }
        public static int LaunchCount
        {
            get { return SeekerMissile.m_LaunchCount; }
        }
        public static int ActiveCount
        {
            get { return SeekerMissile.m_ActiveCount; }
        }
        public PlayerShip Target
        {
            get { return m_Target; }
            set
            { 
                m_Target = value;
                if(m_Target != null)
                    m_Target.RegisterSeeker(this);
            }
        }
        public bool Dodged
        {
            get { return m_bDodged; }
            set { m_bDodged = value; }
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            bool bDestroySeeker = false;
            // Check Chasing Player Ship
            if (m_Target != null)
            {
                // Desired Vector is the vector we want.
                Vector3 vDesired = (Position - m_Target.Position);
                if (vDesired != Vector3.Zero)
                {
                    vDesired.Normalize();
                    vDesired *= m_MaxSpeed;
                    // vDesired points away from the target, and negating the steering difference
                    // gives a force toward the target at m_MaxSpeed plus the current velocity.
                    Vector3 vSteering = vDesired - m_Velocity;
                    ApplySteeringForce(-vSteering);

                    // AttemptHit returns false for a dodged missile, so that missile stays alive
                    // and tries again each frame while in range.
                    if (Vector3.Distance(Position, m_Target.Position) < 1000.0f)
                        bDestroySeeker = m_Target.AttemptHit(this);
                }
            }

            float totalSeconds = (float)gameTime.TotalGameTime.TotalSeconds;
            float elapsedFromLastFrame = (float)gameTime.ElapsedGameTime.TotalSeconds;
            m_LifeTime -= elapsedFromLastFrame;

            // Draw Trace
            if (totalSeconds - m_LastPointTime > m_SecondsPerPoint)
            {
                m_LastPointTime = totalSeconds;
                // The newest point goes first, so the trail draws backward from the missile and
                // the first five segments, those nearest the missile, are yellow.
                m_OldPositionList.Insert(0, m_Position);
            }
            Vector3 prevPos = m_Position;            
            int iPos = 0;
            foreach (Vector3 pos in m_OldPositionList)
            {
                DebugLine.Draw(prevPos, pos, (iPos < 5) ? Color.Yellow : Color.Purple);
                prevPos = pos;
                iPos++;
            }
            if (m_LifeTime < 0 || bDestroySeeker)
            {
                // The active count drops here while LaunchCount stays the same, so their
                // difference counts finished missiles.
                m_ActiveCount--;
                Destroy();
            }
            base.Update(gameTime);
        }
    }
}
