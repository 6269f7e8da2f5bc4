using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MissileSwarmDodgingPrototype
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Owns the device. GraphicsDeviceManager also registers the graphics service that the
        /// billboards look up through Game.Services.
        /// </summary>
        private GraphicsDeviceManager graphics;
        private ContentManager content;
        private float aspectRatio;
        private int missilesPerSalvo;
        private double lastLaunchTime;

        private MissileSwarmDodgingPrototype.World.PlayerShip playerModel;
        private MissileSwarmDodgingPrototype.World.FollowCamera followCam;

        Vector3 cameraPosition = new Vector3(0, 0, 15000);

        public Game1()
        {
            // Update runs once per rendered frame. Steering objects add their whole velocity on
            // each Update without scaling by elapsed time, so speeds are per frame, not per
            // second.
            IsFixedTimeStep = false;
            graphics = new GraphicsDeviceManager(this);
            content = new ContentManager(Services);
            // The P and O key handlers keep this between 1 and 25.
            missilesPerSalvo = 3;
        }
        public ContentManager Content { get { return content; } }
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            playerModel = new MissileSwarmDodgingPrototype.World.PlayerShip(this);
            Components.Add(playerModel);

            followCam = new MissileSwarmDodgingPrototype.World.FollowCamera(this);
            Components.Add(followCam);

            // Each helper calls its handler once per key press. Holding the key does not repeat
            // the call.
            Components.Add(new PrototypeHelperLibrary.KeyPressHelper(this, Keys.F1, new PrototypeHelperLibrary.OnHelperKeyPress(this.ToggleDebugText)));
            Components.Add(new PrototypeHelperLibrary.KeyPressHelper(this, Keys.P, new PrototypeHelperLibrary.OnHelperKeyPress(this.IncreaseMissilesPerSalvo)));
            Components.Add(new PrototypeHelperLibrary.KeyPressHelper(this, Keys.O, new PrototypeHelperLibrary.OnHelperKeyPress(this.DecreaseMissilesPerSalvo)));
            Components.Add(new PrototypeHelperLibrary.KeyPressHelper(this, Keys.Up, new PrototypeHelperLibrary.OnHelperKeyPress(this.DodgeUp)));
            Components.Add(new PrototypeHelperLibrary.KeyPressHelper(this, Keys.Down, new PrototypeHelperLibrary.OnHelperKeyPress(this.DodgeDown)));
            Components.Add(new PrototypeHelperLibrary.KeyPressHelper(this, Keys.Left, new PrototypeHelperLibrary.OnHelperKeyPress(this.DodgeLeft)));
            Components.Add(new PrototypeHelperLibrary.KeyPressHelper(this, Keys.Right, new PrototypeHelperLibrary.OnHelperKeyPress(this.DodgeRight)));
            // This initializes the components added above, so they must be added before this call.
            base.Initialize();
        }
        public void ToggleDebugText()
        {
            PrototypeHelperLibrary.DebugText.Visible = !PrototypeHelperLibrary.DebugText.Visible;
        }
        public void ToggleDebugLine()
        {
            PrototypeHelperLibrary.DebugLine.Visible = !PrototypeHelperLibrary.DebugLine.Visible;
        }
        public void IncreaseMissilesPerSalvo()
        {
            // Upper bound of 25 missiles per salvo.
            if (missilesPerSalvo < 25)
                missilesPerSalvo++;
        }
        public void DecreaseMissilesPerSalvo()
        {
            // Lower bound of 1, so a salvo never launches zero missiles.
            if (missilesPerSalvo > 1)
                missilesPerSalvo--;
        }
        public void DodgeUp()
        {
            playerModel.Dodge(World.SEEKER_LIST.UP);
        }
        public void DodgeDown()
        {
            playerModel.Dodge(World.SEEKER_LIST.DOWN);
        }
        public void DodgeLeft()
        {
            playerModel.Dodge(World.SEEKER_LIST.LEFT);
        }
        public void DodgeRight()
        {
            playerModel.Dodge(World.SEEKER_LIST.RIGHT);

        }
        public void SpawnSeekerMissile()
        {
            Random rand = new Random();
            for (int i = 0; i < missilesPerSalvo; i++)
            {
                World.SeekerMissile newMissile = new MissileSwarmDodgingPrototype.World.SeekerMissile(this);
                // Missiles spawn within 5000 units of the ship in X and Y, and 50000 to 90000
                // units further along -Z, the direction the ship is pushed. Example: a ship at Z =
                // 0 gives a spawn Z in (-90000, -50000].
                newMissile.Position = new Vector3((float)rand.NextDouble() * 10000 - 5000 + playerModel.Position.X,
                                                  (float)rand.NextDouble() * 10000 - 5000 + playerModel.Position.Y,
                                                  (playerModel.Position.Z - 50000 - ((float)rand.NextDouble() * 40000)));
                // Setting Target also registers the missile with the ship through RegisterSeeker.
                newMissile.Target = playerModel;
                Components.Add(newMissile);
            }
        }
        /// <summary>
        /// LoadGraphicsContent is called when the graphics device resources need to be loaded.
        /// Game should use this method to load ALL graphics resources it will need. 
        /// This method should not be used to load non-grahpic assets. 
        /// LoadGraphicsContent, UnloadGraphicsContent, and Draw should be the 
        /// only methods to use graphics device resources. 
        /// </summary>
        /// <param name="loadAllContent">Which type of content to load.</param>
        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            // Resources load only when loadAllContent is true. The aspect ratio below is
            // recomputed on every call.
            if (loadAllContent)
            {
                PrototypeHelperLibrary.DebugText.LoadResources(graphics, content);
                PrototypeHelperLibrary.DebugLine.LoadResources(graphics);

                playerModel.Model.LoadModel(content, @"Content\Models\p1_wedge");
            }
            // The cast comes before the division. Integer division would give 1 instead of 1.333
            // for an 800 by 600 viewport.
            aspectRatio = (float)graphics.GraphicsDevice.Viewport.Width / graphics.GraphicsDevice.Viewport.Height;
        }

        /// <summary>
        /// UnloadGraphicsContent is called when the game is exiting. 
        /// Game should use this method to unload any resources it created. 
        /// Game should not use this method to unload any non-graphics assets. 
        /// </summary>
        /// <param name="unloadAllContent">Which type of content to unload.</param>
        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
            {
                // Unload All Content used by the game
                content.Unload();
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            PrototypeHelperLibrary.DebugText.Output("Missile Swarm Prototype(Press ESC to exit)");
            PrototypeHelperLibrary.DebugText.Output("Press F1 to toggle debut text.");
            PrototypeHelperLibrary.DebugText.Output("Move ship with W, A, S, D keys. Dodge with arrow keys.");
            PrototypeHelperLibrary.DebugText.Output("New missile salvo launches every second.");
            PrototypeHelperLibrary.DebugText.Output("Missiles per salvo (Increase with P, Decrease with O): {0}\n", this.missilesPerSalvo);
            PrototypeHelperLibrary.DebugText.Output("Launched Missile Count : {0}\n", World.SeekerMissile.LaunchCount);
            PrototypeHelperLibrary.DebugText.Output("Active Missile Count    : {0}\n", World.SeekerMissile.ActiveCount);
            PrototypeHelperLibrary.DebugText.Output("Hit Count               : {0}\n", playerModel.HitCount);
            // This guards against dividing by zero before the first launch. Example: 3 hits out of
            // 12 launched shows 25%.
            PrototypeHelperLibrary.DebugText.Output("Hit %                   : {0}%\n", World.SeekerMissile.LaunchCount > 0 ? 100 * ((float)playerModel.HitCount / World.SeekerMissile.LaunchCount) : 0);
            PrototypeHelperLibrary.DebugText.Output("Failed dodges           : {0}\n", playerModel.FailedDodge);

            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                this.Exit();

            // Damping of half the current velocity plus a constant push of 250 along -Z.
            // ApplySteeringForce truncates the sum to the ship's maximum force.
            Vector3 steeringVec = playerModel.Velocity * -0.5f;
            steeringVec += new Vector3(0, 0, -250);

            // A is checked first, so it wins when A and D are both held. W wins over S the same
            // way.
            if (Keyboard.GetState().IsKeyDown(Keys.A))
                steeringVec += new Vector3(-100, 0, 0);
            else if (Keyboard.GetState().IsKeyDown(Keys.D))
                steeringVec += new Vector3(100, 0, 0);
            
            if (Keyboard.GetState().IsKeyDown(Keys.W))
                steeringVec += new Vector3(0, 100, 0);
            else if (Keyboard.GetState().IsKeyDown(Keys.S))
                steeringVec += new Vector3(0, -100, 0);

            playerModel.ApplySteeringForce(steeringVec);
            // This is read before base.Update moves the ship, so the camera target is the position
            // at the start of this frame.
            followCam.TargetPosition = playerModel.Position;

            // One salvo per second. lastLaunchTime starts at 0, so the first salvo comes just
            // after one second of game time.
            if (gameTime.TotalGameTime.TotalSeconds - lastLaunchTime > 1)
            {
                SpawnSeekerMissile();
                lastLaunchTime = gameTime.TotalGameTime.TotalSeconds;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.CornflowerBlue);

            Matrix viewMatrix = followCam.ViewMatrix;
            // The far plane of 100000 lies beyond the farthest missile spawn depth of 90000 from
            // the ship.
            Matrix projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, 100000);

            PrototypeHelperLibrary.DebugLine.SetViewMatrix(viewMatrix);
            PrototypeHelperLibrary.DebugLine.SetProjectionMatrix(projectionMatrix);
            // DrawLines also clears the lines registered during Update, so each frame shows only
            // that frame's lines.
            PrototypeHelperLibrary.DebugLine.DrawLines(graphics);
            PrototypeHelperLibrary.DebugText.DrawStrings();

            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            PrototypeHelperLibrary.SimpleBillboard.SetProjectionMatrix(projectionMatrix);
            PrototypeHelperLibrary.SimpleBillboard.SetViewMatrix(viewMatrix);
            PrototypeHelperLibrary.SimpleBillboard.SetCameraParameters(followCam.CameraPosition, followCam.CameraUp, followCam.CameraDirection);

            // These states and matrices must be set before base.Draw, which draws the components.
            graphics.GraphicsDevice.RenderState.CullMode = CullMode.None;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            PrototypeHelperLibrary.SimpleModel.SetViewMatrix(viewMatrix);
            PrototypeHelperLibrary.SimpleModel.SetProjectionMatrix(projectionMatrix);

            base.Draw(gameTime);
        }
    }
}
