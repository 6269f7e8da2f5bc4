/*
 * Tests the dodging program's ship, missiles and dodge indicators, and the helper library's debug
 * text, debug lines, model, billboard and key-press helper. Some tests build objects on a Game1
 * and call Update or Dodge directly. The rest drive a running game through Play.Run, acting in one
 * frame and reading the result in later ones. A frame's script runs before that frame draws, so a
 * pixel count taken in frame n sees the picture drawn in frame n - 1. Private state is read by
 * field name through Play.Field or reflection, so renaming those fields breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MissileSwarmDodgingPrototype;
using MissileSwarmDodgingPrototype.World;
using PrototypeHelperLibrary;
using Xunit;
using Color = Microsoft.Xna.Framework.Color;

namespace MissileSwarm.Tests
{
    // Dodging, each of the library's parts, and the rules that they rest on.
    public class DodgingAndLibraryTests
    {
        /// <summary>
        /// The step passed by tests that call Update by hand: one second in, 100 ms elapsed.
        /// </summary>
        static readonly GameTime Step = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(100));
        static readonly SEEKER_LIST[] Directions = { SEEKER_LIST.UP, SEEKER_LIST.DOWN, SEEKER_LIST.LEFT, SEEKER_LIST.RIGHT };

        [Fact]
        public void Arrow_key_dodges_its_missile_and_the_dodged_missile_rolls_the_ship()
        {
            Game1 game = new Game1();
            Keys[] arrows = { Keys.Up, Keys.Down, Keys.Left, Keys.Right };
            PlayerShip ship = null;
            List<MissileDodgeIndicator> near = null;
            MissileDodgeIndicator dodged = null;
            int failed = 0;
            bool removed = false;
            // Frame 2 taps Left while no missile is yet inside its warning distance, so that dodge
            // fails and frame 3 reads FailedDodge as 1. After that, the first direction list
            // holding an indicator whose missile is within 95% of its warning distance is copied,
            // and its arrow is tapped. The arrows array is ordered like the ship's lists, so index
            // d names the matching key. Later frames wait for one of the copied missiles to be
            // Dodged, then for its indicator to leave the components.
            Play.Run(game, frame =>
            {
                ship = game.Components.OfType<PlayerShip>().First();
                if (frame == 2)
                    Play.Tap(Keys.Left);
                if (frame == 3)
                    failed = ship.FailedDodge;
                if (near == null)
                {
                    // One list of indicators per direction; the copy taken below keeps them after
                    // the ship drops them.
                    List<MissileDodgeIndicator>[] lists = Play.Field<List<MissileDodgeIndicator>[]>(ship, "m_SeekerList");
                    for (int d = 0; d < 4 && near == null; d++)
                        if (lists[d].Any(i => Vector3.Distance(ship.Position, i.missile.Position) < i.WarningDistance * 0.95f))
                        {
                            near = lists[d].ToList();
                            Play.Tap(arrows[d]);
                        }
                }
                else if (dodged == null)
                    dodged = near.FirstOrDefault(i => i.missile.Dodged);
                else
                    removed = !game.Components.Contains(dodged);
                // Runs until the ship starts rolling, with 2000 frames as the limit.
                return ship.RollAmount == 0 && frame < 2000;
            });
            Assert.Equal(1, failed);
            Assert.NotNull(dodged);
            Assert.True(removed, "indicator removed");
            // No dodge failed after frame 3, so the matching arrow counted as a success.
            Assert.Equal(failed, ship.FailedDodge);
            Assert.NotEqual(0, ship.RollAmount);
        }

        [Fact]
        public void A_dodge_counts_inside_the_warning_distance_only_and_pushes_the_ship_away_instead_of_a_hit()
        {
            Game1 game = new Game1();
            PlayerShip ship = new PlayerShip(game);
            SeekerMissile missile = new SeekerMissile(game) { Position = new Vector3(0, 0, -10000) };
            missile.Target = ship;
            MissileDodgeIndicator indicator = game.Components.OfType<MissileDodgeIndicator>().Single();

            // At 10000 units every direction fails (4 failures, no dodge). At 5000, three
            // directions fail and one succeeds (4 + 3 = 7) and marks the missile Dodged, so the
            // warning distance lies between the two. One ship Update then drops the indicator.
            foreach (SEEKER_LIST direction in Directions)
                ship.Dodge(direction);
            Assert.Equal(4, ship.FailedDodge);
            Assert.False(missile.Dodged);

            missile.Position = new Vector3(0, 0, -5000);
            foreach (SEEKER_LIST direction in Directions)
                ship.Dodge(direction);
            Assert.Equal(7, ship.FailedDodge);
            Assert.True(missile.Dodged);
            ship.Update(Step);
            Assert.DoesNotContain(indicator, game.Components);

            // A dodged missile at 500 units is no hit: HitCount stays 0 and the ship's velocity
            // gains +Z, away from the missile at -Z. The next Update sets a roll.
            missile.Position = new Vector3(0, 0, -500);
            Assert.False(ship.AttemptHit(missile));
            Assert.Equal(0, ship.HitCount);
            Assert.True(ship.Velocity.Z > 0, "pushed away");
            ship.Update(Step);
            Assert.NotEqual(0, ship.RollAmount);

            // A fresh, undodged missile does count, raising HitCount to 1.
            Assert.True(ship.AttemptHit(new SeekerMissile(game)));
            Assert.Equal(1, ship.HitCount);
        }

        /// <summary>
        /// Exposes the indicator's protected billboard and fixes its direction to UP.
        /// </summary>
        class Indicator : MissileDodgeIndicator
        {
            public Indicator(Game game, PlayerShip ship, SeekerMissile missile) : base(game, ship, missile, SEEKER_LIST.UP) { }
            public SimpleBillboard Billboard { get { return m_StatusIndicator; } }
        }

        [Fact]
        public void Indicator_shows_its_arrow_in_warning_then_dodge_then_a_flashing_last_stage()
        {
            Game1 game = new Game1();
            SeekerMissile missile = new SeekerMissile(game) { Position = new Vector3(0, 0, -10000) };
            Indicator indicator = new Indicator(game, new PlayerShip(game), missile);
            // Updates the indicator one step, then reads which cell of the 2 by 2 arrow texture
            // its billboard shows.
            Func<PointF> cell = () => { indicator.Update(Step); return new PointF(indicator.Billboard.PatternX, indicator.Billboard.PatternY); };

            // ContentManager keeps one object per asset name, so the same instance shows that the
            // UP indicator loaded arrow_up.
            Assert.Same(game.Content.Load<Texture2D>("Content/Billboard/arrow_up"), Play.Field<Texture2D>(indicator.Billboard, "m_BillboardTexture"));
            // Cells by stage, as traced here: at 10000 units (1,0); at 5000, inside the warning
            // distance, (0,1); at 2000 the last stage alternates (1,1) and (0,1) on successive
            // updates.
            Assert.Equal(new PointF(1, 0), cell());
            missile.Position = new Vector3(0, 0, -5000);
            Assert.Equal(new PointF(0, 1), cell());
            missile.Position = new Vector3(0, 0, -2000);
            Assert.Equal(new PointF(1, 1), cell());
            Assert.Equal(new PointF(0, 1), cell());
        }

        [Fact]
        public void Missiles_end_after_their_15_second_life()
        {
            SeekerMissile missile = new SeekerMissile(new Game1());
            // The swarm program's missile is checked alongside the dodging one; each class keeps
            // its own static ActiveCount, read after adding because earlier tests leave it
            // nonzero.
            MissileSwarmPrototype.World.SeekerMissile earlier = new MissileSwarmPrototype.World.SeekerMissile(new MissileSwarmPrototype.Game1());
            missile.Game.Components.Add(missile);
            earlier.Game.Components.Add(earlier);
            int active = SeekerMissile.ActiveCount, earlierActive = MissileSwarmPrototype.World.SeekerMissile.ActiveCount;

            // At 14 seconds both missiles still count as active. At 16 seconds both have passed
            // the 15 second life, so each ActiveCount drops by one and each missile leaves its
            // game's components.
            missile.Update(new GameTime(TimeSpan.FromSeconds(14), TimeSpan.FromSeconds(14)));
            earlier.Update(new GameTime(TimeSpan.FromSeconds(14), TimeSpan.FromSeconds(14)));
            Assert.Equal(active, SeekerMissile.ActiveCount);
            Assert.Equal(earlierActive, MissileSwarmPrototype.World.SeekerMissile.ActiveCount);

            missile.Update(new GameTime(TimeSpan.FromSeconds(16), TimeSpan.FromSeconds(2)));
            earlier.Update(new GameTime(TimeSpan.FromSeconds(16), TimeSpan.FromSeconds(2)));
            Assert.Equal(active - 1, SeekerMissile.ActiveCount);
            Assert.Equal(earlierActive - 1, MissileSwarmPrototype.World.SeekerMissile.ActiveCount);
            Assert.True(missile.IsDestroyed);
            Assert.DoesNotContain(missile, missile.Game.Components);
            Assert.DoesNotContain(earlier, earlier.Game.Components);
        }

        [Fact]
        public void DebugText_draws_text_at_its_position_once()
        {
            Game1 game = new Game1();
            Rectangle area = new Rectangle(590, 390, 200, 40);
            int[] text = new int[2];
            // The text is queued in frame 2. Frame 3's count sees frame 2's picture and finds it,
            // while frame 4's sees frame 3's and finds none, so the text is drawn for one frame
            // only. The area starts 10 pixels above and left of the position.
            Play.Run(game, frame =>
            {
                if (frame == 2)
                    DebugText.Output(new Vector2(600, 400), "{0}", "MMMMMMMM");
                if (frame > 2)
                    text[frame - 3] = Play.Count(game, area, Play.Text);
                return frame < 4;
            });
            Assert.True(text[0] > 50);
            Assert.Equal(0, text[1]);
        }

        [Fact]
        public void DebugLine_draws_3D_and_2D_lines_once_and_nothing_when_hidden()
        {
            Game1 game = new Game1();
            // Loose colour tests for the yellow 3D line and the purple 2D line; Play.Trail is made
            // of the same two.
            Func<System.Drawing.Color, bool> yellow = c => c.R > 200 && c.G > 200 && c.B < 80, purple = c => c.R > 100 && c.G < 40 && c.B > 100;
            int[] yellows = new int[3], purples = new int[3];
            // DebugLine's static vertex buffer, read by reflection to see each frame's buffer
            // replace and dispose the one before.
            System.Reflection.FieldInfo buffer = typeof(DebugLine).GetField("m_VertexBuffer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            VertexBuffer first = null;
            // Lines are drawn in frames 2, 4 (hidden) and 5, and counts in frames 3, 4 and 5 see
            // frames 2, 3 and 4. So frame 3 sees both lines; frame 4 sees none because frame 3
            // drew none; frame 5 sees none because frame 4's lines were hidden. The buffer read in
            // frame 3 is frame 2's and must be disposed by the end.
            Play.Run(game, frame =>
            {
                if (frame == 3)
                    first = (VertexBuffer)buffer.GetValue(null);
                if (frame > 2)
                {
                    yellows[frame - 3] = Play.Count(game, Play.Screen, yellow);
                    purples[frame - 3] = Play.Count(game, Play.Screen, purple);
                }
                DebugLine.Visible = frame != 4;
                if (frame == 2 || frame == 4 || frame == 5)
                {
                    Vector3 ship = game.Components.OfType<PlayerShip>().First().Position;
                    DebugLine.Draw(ship + new Vector3(-3000, 0, 0), ship + new Vector3(3000, 0, 0), Color.Yellow);
                    DebugLine.Draw(new Vector2(-3000, 1000), new Vector2(3000, 1000), Color.Purple);
                }
                return frame < 5;
            });
            Assert.True(yellows[0] > 100 && purples[0] > 100, "drawn");
            Assert.Equal(0, yellows[1] + purples[1]);
            Assert.Equal(0, yellows[2] + purples[2]);
            Assert.True(first.IsDisposed && !((VertexBuffer)buffer.GetValue(null)).IsDisposed, "the previous frame's vertex buffer is released");
        }

        [Fact]
        public void SimpleModel_follows_its_ship_with_the_shared_view_and_projection()
        {
            Game1 game = new Game1();
            PlayerShip ship = null;
            FollowCamera camera = null;
            Play.Run(game, frame =>
            {
                ship = game.Components.OfType<PlayerShip>().First();
                camera = game.Components.OfType<FollowCamera>().First();
                return frame < 5;
            });
            // After five frames the model holds a loaded Model, sits at the ship, and the shared
            // static View is the follow camera's.
            Assert.NotNull(Play.Field<Model>(ship.Model, "myModel"));
            Assert.Equal(ship.Position, ship.Model.Position);
            Assert.Equal(camera.ViewMatrix, SimpleModel.View);
            Assert.NotEqual(Matrix.Identity, SimpleModel.Projection);
        }

        [Fact]
        public void SimpleBillboard_draws_its_texture_cell_with_the_particle_effect()
        {
            Game1 game = new Game1();
            SimpleBillboard board = null;
            VertexPositionTexture[] quad = null;
            Texture2D[] arrows = null;
            Play.Run(game, frame =>
            {
                // Loading the arrows every frame gives back the cached objects, so they compare by
                // reference with the board's texture.
                arrows = new[] { "up", "down", "left", "right" }.Select(d => game.Content.Load<Texture2D>("Content/Billboard/arrow_" + d)).ToArray();
                // Vertices are read from the frame after the board is found, and the run ends once
                // m_Vertices holds an array.
                if (board != null)
                    quad = Play.Field<VertexPositionTexture[]>(board, "m_Vertices");
                board = board ?? game.Components.OfType<SimpleBillboard>().FirstOrDefault();
                return quad == null && frame < 1000;
            });
            Effect effect = Play.Field<Effect>(board, "m_BillboardShader");
            Assert.Contains(Play.Field<Texture2D>(board, "m_BillboardTexture"), arrows);
            // EffectParameter keeps the last value set, so these checks show what the board passed
            // to its shader.
            Assert.Contains(effect.Parameters["baseTexture"].Value, arrows);
            Assert.IsType<Matrix>(effect.Parameters["worldViewProj"].Value);
            // The texture is a 2 by 2 grid of half-size cells: for PatternX 1 and PatternY 0,
            // vertex 2 gets (0.5, 0) and vertex 0 the opposite corner (1, 0.5).
            Assert.Equal(new Vector2(board.PatternX * 0.5f, board.PatternY * 0.5f), quad[2].TextureCoordinate);
            Assert.Equal(new Vector2(board.PatternX * 0.5f + 0.5f, board.PatternY * 0.5f + 0.5f), quad[0].TextureCoordinate);
        }

        [Fact]
        public void KeyPressHelper_calls_once_each_time_its_key_goes_down()
        {
            Game1 game = new Game1();
            int calls = 0, held = 0;
            game.Components.Add(new KeyPressHelper(game, Keys.Q, () => calls++));
            Play.Run(game, frame =>
            {
                // Q is held through frames 0 to 9, released, then pressed again in frame 12 only.
                // Ten held frames give one call, and the second press gives the second call.
                Play.Hold(frame < 10 || frame == 12, Keys.Q);
                if (frame == 10)
                    held = calls;
                return frame < 14;
            });
            Assert.Equal(1, held);
            Assert.Equal(2, calls);
        }
    }
}
