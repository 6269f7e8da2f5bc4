/*
 * Player ship that counts hits from seeker missiles, reacts to a dodged missile with a random roll
 * and a push away, and keeps a list of dodge indicators for each direction. Each missile registers
 * through RegisterSeeker, which gives it a random direction. Dodge marks the first missile in that
 * direction's list that is within warning distance. Update lays the indicators out beside the ship
 * and destroys those whose missile was destroyed or dodged.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MissileSwarmDodgingPrototype.World
{
    public class PlayerShip : SteeringModel
    {
        protected int m_HitCount;
        protected int m_FailedDodge;
        /// <summary>
        /// There is one list per SEEKER_LIST value before MAX, indexed by the enum's integer value.
        /// </summary>
        private List<MissileDodgeIndicator>[] m_SeekerList = new List<MissileDodgeIndicator>[(int)SEEKER_LIST.MAX];
        private float m_RollAmount;
        private float m_RollVelocity;
        protected Random randomNum = new Random();
        public PlayerShip(Game game) : base(game)
        {
            for (int i = 0; i < (int)SEEKER_LIST.MAX; ++i)
                m_SeekerList[i] = new List<MissileDodgeIndicator>();
        }
        public int HitCount
        {
            get { return m_HitCount; }
        }
        public int FailedDodge
        {
            get { return m_FailedDodge; }
        }
        public float RollAmount
        {
            get { return m_RollAmount; }
        }
        public bool AttemptHit(SeekerMissile missile)
        {
            if (missile.Dodged == false)
            {
                m_HitCount++;
                return true;
            }
            else
            {
                // The roll rate is random in [-π/8, π/8). Update halves it each frame, so the ship
                // rolls about twice this amount in total.
                m_RollVelocity = (float)randomNum.NextDouble() * MathHelper.PiOver4 - (MathHelper.PiOver4 / 2.0f);
                Vector3 steeringVec = missile.Position - m_Position;
                steeringVec.Normalize();
                steeringVec *= m_MaxForce;
                // Negating the difference turns the toward-missile force into one pointing away
                // from the missile plus the current velocity; ApplySteeringForce then caps it.
                steeringVec = -1 * (steeringVec - m_Velocity);
                ApplySteeringForce(steeringVec);
                return false;
            }
        }
        public void Dodge(SEEKER_LIST direction)
        {
            foreach (MissileDodgeIndicator indicator in m_SeekerList[(int)direction])
            {
                // Only the first indicator within warning distance is marked. A press with none in
                // range counts as a failed dodge.
                if (Vector3.Distance(m_Position, indicator.missile.Position) < indicator.WarningDistance)
                {
                    indicator.missile.Dodged = true;
                    return;
                }
            }
            m_FailedDodge++;
        }

        public void RegisterSeeker(SeekerMissile missile)
        {
            // Next's upper bound is exclusive, so the direction is one of the four real values and
            // never MAX.
            SEEKER_LIST listType = (SEEKER_LIST)randomNum.Next(0, (int)SEEKER_LIST.MAX);
            m_SeekerList[(int)listType].Add(new MissileDodgeIndicator(Game, this, missile, listType));
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            m_RollAmount += m_RollVelocity;
            m_RollVelocity *= 0.5f;
            m_Model.RotationZ = m_RollAmount;

            List<MissileDodgeIndicator> deleteList = new List<MissileDodgeIndicator>();
            for (int i = 0; i < (int)SEEKER_LIST.MAX; ++i)
            {
                // The multiplier grows with each indicator in a list, stacking them outward; the
                // second UP indicator sits at Position + (0, 1000, 1500).
                float distance = 1;
                foreach (MissileDodgeIndicator indicator in m_SeekerList[i])
                {
                    switch((SEEKER_LIST)i)
                    {
                        case World.SEEKER_LIST.UP:
                            indicator.SetPosition(Position + new Vector3(0, 500, 750) * distance);
                            break;
                        case World.SEEKER_LIST.DOWN:
                            indicator.SetPosition(Position + new Vector3(0, -500, 750) * distance);
                            break;
                        case World.SEEKER_LIST.LEFT:
                            indicator.SetPosition(Position + new Vector3(-500, 0, 750) * distance);
                            break;
                        case World.SEEKER_LIST.RIGHT:
                            indicator.SetPosition(Position + new Vector3(500, 0, 750) * distance);
                            break;
                    }
                    // Removal waits until after the loop because a foreach cannot modify the list
                    // it enumerates.
                    if (indicator.missile.IsDestroyed || indicator.missile.Dodged)
                        deleteList.Add(indicator);
                    distance += 1;
                }
                foreach (MissileDodgeIndicator deleteIndicator in deleteList)
                {
                    m_SeekerList[i].Remove(deleteIndicator);
                    deleteIndicator.Destroy();
                }
            }
            base.Update(gameTime);
        }
    }
}
