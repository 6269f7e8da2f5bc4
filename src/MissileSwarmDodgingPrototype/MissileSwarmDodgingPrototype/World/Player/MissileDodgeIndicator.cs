/*
 * Shows an arrow billboard beside the player for one incoming missile and changes its frame as the
 * missile closes in. Each indicator keeps the player-to-missile distance from its creation and
 * compares the current distance to it as a ratio. Above 0.7 it shows one frame, from 0.35 to 0.7
 * another, and below that two frames alternate. The constructor adds both the billboard and the
 * indicator to the game's components, and Destroy removes both, so the owner must call Destroy
 * when it is done with the indicator.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PrototypeHelperLibrary;

namespace MissileSwarmDodgingPrototype.World
{
    public enum SEEKER_LIST
    {
        UP,
        DOWN,
        LEFT,
        RIGHT,
        MAX
    }
    public class MissileDodgeIndicator : GameComponent
    {
        /// <summary>
        /// These are fractions of the starting distance; with a start of 60000, WarningDistance is
        /// 42000 and DodgeDistance is 21000.
        /// </summary>
        protected const float WARNING_DISTANCE = 0.7f;
        protected const float DODGE_DISTANCE = 0.35f;
        protected PlayerShip m_PlayerShip;
        protected SeekerMissile m_Missile;
        protected SimpleBillboard m_StatusIndicator;
        protected float m_StartDistance;
        protected int m_CurrentFrame;
        protected float m_ElapsedMilliseconds;
        public MissileDodgeIndicator(Game game, PlayerShip playerShip, SeekerMissile missile, SEEKER_LIST direction)
            : base(game)
        {
            m_PlayerShip = playerShip;
            m_Missile = missile;
            // This distance is taken once here, so every later ratio is relative to where the
            // missile was when it was registered.
            m_StartDistance = Vector3.Distance(m_PlayerShip.Position, m_Missile.Position);
            m_StatusIndicator = new SimpleBillboard(game);
            game.Components.Add(m_StatusIndicator);
            switch (direction)
            {
                case SEEKER_LIST.UP:
                    // The cast requires the game to be a Game1, whose Content property supplies
                    // the content loader.
                    m_StatusIndicator.LoadTexture(((Game1)game).Content, "Content\\Billboard\\arrow_up", 0.5f, 0.5f);
                    break;
                case SEEKER_LIST.DOWN:
                    m_StatusIndicator.LoadTexture(((Game1)game).Content, "Content\\Billboard\\arrow_down", 0.5f, 0.5f);
                    break;
                case SEEKER_LIST.LEFT:
                    m_StatusIndicator.LoadTexture(((Game1)game).Content, "Content\\Billboard\\arrow_left", 0.5f, 0.5f);
                    break;
                case SEEKER_LIST.RIGHT:
                    m_StatusIndicator.LoadTexture(((Game1)game).Content, "Content\\Billboard\\arrow_right", 0.5f, 0.5f);
                    break;
            }
            m_StatusIndicator.Dimensions = new Vector2(600, 600);
            game.Components.Add(this);
        }
        public SeekerMissile missile
        {
            get { return m_Missile; }
        }
        public void Destroy()
        {
            Game.Components.Remove(m_StatusIndicator);
            Game.Components.Remove(this);

        }
        public float WarningDistance
        {
            get { return m_StartDistance * WARNING_DISTANCE; }
        }
        public float DodgeDistance
        {
            get { return m_StartDistance * DODGE_DISTANCE; }
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        public void SetPosition(Vector3 pos)
        {
            m_StatusIndicator.Position = pos;
        }
        public override void Update(GameTime gameTime)
        {
            // Check distance between missile and player.
            float fDistance = Vector3.Distance(m_PlayerShip.Position, m_Missile.Position);
            // Set Indicator Warning Level
            float fDistanceRatio = fDistance / m_StartDistance;
            // A ratio of 0.8 takes the first branch, 0.5 the second and 0.2 the flashing one.
            if (fDistanceRatio > WARNING_DISTANCE)
            {
                m_StatusIndicator.PatternX = 1;
                m_StatusIndicator.PatternY = 0;
            }
            else if (fDistanceRatio > DODGE_DISTANCE)
            {
                m_StatusIndicator.PatternX = 0;
                m_StatusIndicator.PatternY = 1;
            }
            else
            {
                m_ElapsedMilliseconds += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // Subtracting 64 keeps the remainder, so the flash rate holds across uneven frame
                // times. At most one toggle happens per update, even if more than 128 ms passed.
                if (m_ElapsedMilliseconds > 64)
                {
                    m_ElapsedMilliseconds -= 64.0f;
                    m_CurrentFrame = (m_CurrentFrame == 1) ? 0 : 1;
                }
                m_StatusIndicator.PatternX = m_CurrentFrame;
                m_StatusIndicator.PatternY = 1;
            }

            base.Update(gameTime);
        }
    }
}
