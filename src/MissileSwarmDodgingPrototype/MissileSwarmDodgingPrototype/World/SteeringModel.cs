/*
 * Pairs a steering body with a SimpleModel component for drawing. The constructor creates and
 * registers the model, and Destroy removes both components and sets the flag that IsDestroyed
 * reports.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MissileSwarmDodgingPrototype.World
{
    public class SteeringModel : SteeringObject
    {
        protected bool m_bDestroyed;
        protected PrototypeHelperLibrary.SimpleModel m_Model;

        public SteeringModel(Game game)
            : base(game)
        {
            m_Model = new PrototypeHelperLibrary.SimpleModel(game);
            game.Components.Add(m_Model);
        }
        public void Destroy()
        {
            m_bDestroyed = true;
            Game.Components.Remove(m_Model);
            Game.Components.Remove(this);
        }
        public bool IsDestroyed
        {
            get { return m_bDestroyed; }
        }
        public PrototypeHelperLibrary.SimpleModel Model
        {
            get { return m_Model; }
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            // The base call moves the body first, so the model is drawn at this update's new
            // position.
            base.Update(gameTime);
            m_Model.Position = m_Position;
        }
    }
}
