/*
 * Runs the same checks on both programs, Dodging and Swarm, through each Prototype's start
 * function, keys and counters. Each test drives a live game with Play.Run, pressing keys in chosen
 * frames and reading positions, private fields, static missile counters and pixel counts of the
 * drawn frame. Missile counters are static and outlive a game, so tests subtract the values read
 * at the start. A pixel count taken in frame n sees what frame n - 1 drew.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MissileSwarm.Tests
{
    // What both programs do: start, fly, salvos, hits, salvo size, F1 and Esc.
    public class GameTests
    {
        [Theory, InlineData("Dodging"), InlineData("Swarm")]
        public void Start_shows_the_hud_on_cornflower_blue(string name)
        {
            Game game = Prototype.Named[name].Start();
            int text = 0, background = 0;
            Play.Run(game, frame =>
            {
                // The HUD's dark text must fill more than 500 pixels of the top-left area, while
                // the bottom-right 200 by 100 corner stays all cornflower blue: 20000 pixels.
                text = Play.Count(game, Play.Hud, Play.Text);
                background = Play.Count(game, new Rectangle(600, 500, 200, 100), Play.Background);
                return frame < 10;
            });
            Assert.True(text > 500, "HUD text pixels: " + text);
            Assert.Equal(200 * 100, background);
        }

        [Theory, InlineData("Dodging"), InlineData("Swarm")]
        public void Ship_drifts_forward_steers_with_its_keys_and_the_camera_follows(string name)
        {
            Prototype p = Prototype.Named[name];
            Game game = p.Start();
            Vector3[] at = new Vector3[3];
            Vector3 target = Vector3.Zero;
            // Positions are taken at frames 0, 40 and 80. Up and left are held for the first 40
            // frames and down and right for the next 40, while the ship also moves along -Z by
            // more than 1000 units in each stretch. The keys are released before the run ends,
            // since the keyboard outlives the game.
            Play.Run(game, frame =>
            {
                if (frame % 40 == 0)
                    at[frame / 40] = p.ShipPosition(game);
                // FollowCamera is found by type name, since each program has its own class.
                target = ((dynamic)game.Components.First(c => c.GetType().Name == "FollowCamera")).TargetPosition;
                if (frame == 0)
                    Play.Hold(true, p.Up, p.Left);
                if (frame == 40)
                {
                    Play.Hold(false, p.Up, p.Left);
                    Play.Hold(true, p.Down, p.Right);
                }
                if (frame < 80)
                    return true;
                Play.Hold(false, p.Down, p.Right);
                return false;
            });
            Assert.True(at[1].Y > at[0].Y && at[1].X < at[0].X, "up and left");
            Assert.True(at[2].Y < at[1].Y && at[2].X > at[1].X, "down and right");
            Assert.True(at[2].Z < at[1].Z - 1000 && at[1].Z < at[0].Z - 1000, "forward along -Z");
            Assert.True(Vector3.Distance(target, at[2]) < 300, "camera target");
        }

        [Theory, InlineData("Dodging"), InlineData("Swarm")]
        public void Salvos_launch_every_second_seek_the_ship_and_draw_trails(string name)
        {
            Prototype p = Prototype.Named[name];
            Game game = p.Start();
            // missilesPerSalvo is a private field of each Game1; launch and active counts start
            // from what earlier tests left.
            int salvo = Play.Field<int>(game, "missilesPerSalvo"), launched0 = p.Launched(), active0 = p.Active();
            int firstSalvo = 0, trails = 0, hidden = -1, active = 0, missiles = -1;
            Stopwatch clock = new Stopwatch();
            double secondsApart = 0;
            float[] first = null, later = null;
            // Takes the first salvo-many SeekerMissile components, so both calls measure the same
            // missiles while the first salvo stays first in the list.
            Func<float[]> distances = () => game.Components.Where(c => c.GetType().Name == "SeekerMissile").Take(salvo)
                .Select(m => Vector3.Distance(Play.Position(m), p.ShipPosition(game))).ToArray();
            // The first frame with a launch records that salvo's size and distances and starts a
            // real-time clock. The frame in which launches exceed one salvo takes the time between
            // salvos, the same missiles' distances, the trail pixels and the active count, then
            // turns debug lines off. The next frame counts trails again, which must be zero, and
            // turns them back on.
            Play.Run(game, frame =>
            {
                int launched = p.Launched() - launched0;
                if (launched > 0 && !clock.IsRunning)
                {
                    firstSalvo = launched;
                    first = distances();
                    clock.Start();
                }
                else if (launched > salvo && secondsApart == 0)
                {
                    secondsApart = clock.Elapsed.TotalSeconds;
                    later = distances();
                    trails = Play.Count(game, Play.Screen, Play.Trail);
                    active = p.Active() - active0;
                    missiles = game.Components.Count(c => c.GetType().Name == "SeekerMissile");
                    ((dynamic)game).ToggleDebugLine();
                }
                else if (secondsApart > 0)
                {
                    hidden = Play.Count(game, Play.Screen, Play.Trail);
                    ((dynamic)game).ToggleDebugLine();
                    return false;
                }
                return frame < 1000;
            });
            Assert.Equal(salvo, firstSalvo);
            Assert.InRange(secondsApart, 0.8, 1.4);
            Assert.True(later.Zip(first, (now, before) => now < before).All(closer => closer), "missiles close on the ship");
            // Missiles present in the components must match those counted active since the start.
            Assert.Equal(missiles, active);
            Assert.True(trails > 0, "trails drawn");
            Assert.Equal(0, hidden);
        }

        [Theory, InlineData("Dodging"), InlineData("Swarm")]
        public void A_missile_that_reaches_the_ship_hits_and_is_destroyed(string name)
        {
            Prototype p = Prototype.Named[name];
            Game game = p.Start();
            int hits0 = 0, hits = 0, launched0 = p.Launched(), active0 = p.Active(), ended = 0;
            Play.Run(game, frame =>
            {
                if (frame == 0)
                    hits0 = p.Hits(game);
                hits = p.Hits(game) - hits0;
                // Missiles that ended are those launched minus those still active; each hit ends
                // its missile, so ended is at least hits.
                ended = (p.Launched() - launched0) - (p.Active() - active0);
                return hits == 0 && frame < 2000;
            });
            Assert.True(hits > 0, "no hit");
            Assert.True(ended >= hits, "hit missiles end");
        }

        [Theory, InlineData("Dodging"), InlineData("Swarm")]
        public void Salvo_size_keys_stay_within_1_and_25(string name)
        {
            Prototype p = Prototype.Named[name];
            Game game = p.Start();
            int most = 0, least = 0;
            // Taps land on even frames only, so each tap's deferred release has happened before
            // the next press. Thirty taps of More (frames 0 to 58) must reach 25 by frame 60, and
            // thirty-one taps of Less must bring it down to 1.
            Play.Run(game, frame =>
            {
                if (frame == 60)
                    most = Play.Field<int>(game, "missilesPerSalvo");
                if (frame % 2 == 0)
                    Play.Tap(frame < 60 ? p.More : p.Less);
                least = Play.Field<int>(game, "missilesPerSalvo");
                return frame < 120;
            });
            Assert.Equal(25, most);
            Assert.Equal(1, least);
        }

        [Theory, InlineData("Dodging"), InlineData("Swarm")]
        public void F1_hides_and_shows_the_hud_text(string name)
        {
            Game game = Prototype.Named[name].Start();
            int[] text = new int[4];
            // Frames 4, 6 and 8 count the text in the pictures of frames 3, 5 and 7: shown, hidden
            // by the F1 tap in frame 5, then shown again after the tap in frame 7.
            Play.Run(game, frame =>
            {
                if (frame >= 4 && frame % 2 == 0)
                    text[frame / 2 - 2] = Play.Count(game, Play.Hud, Play.Text);
                if (frame == 5 || frame == 7)
                    Play.Tap(Keys.F1);
                return frame < 10;
            });
            Assert.True(text[0] > 500);
            Assert.Equal(0, text[1]);
            Assert.True(text[2] > 500);
        }

        [Theory, InlineData("Dodging"), InlineData("Swarm")]
        public void Escape_exits(string name)
        {
            int frames = 0;
            // Escape is held from frame 5, and the game must stop within two frames, long before
            // the 300-frame limit.
            Play.Run(Prototype.Named[name].Start(), frame =>
            {
                frames = frame;
                if (frame == 5)
                    Play.Hold(true, Keys.Escape);
                return frame < 300;
            });
            // Released here because the keyboard state is static and would carry into the next
            // test.
            Play.Hold(false, Keys.Escape);
            Assert.InRange(frames, 5, 7);
        }
    }
}
