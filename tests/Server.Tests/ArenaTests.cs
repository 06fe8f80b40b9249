/*
 * Drives a real Arena through the test Bot and checks what robots, bodies and Updated events show
 * after each tick. Each test builds an arena with ArenaWith, then hands Run a predicate that is
 * checked on every Updated; the predicate both records values and often pins bodies in place with
 * Place, so physics cannot move them between ticks. Assertions run only after Run has stopped the
 * arena, on values the predicate copied out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AdvanceMath;
using BattleBots;
using Physics2DDotNet;
using Xunit;

namespace BattleBots.Tests
{
	public class ArenaTests
	{
		/// <summary>
		/// Multiplies degrees into radians, since expected angles are written in degrees.
		/// </summary>
		private const float ToRad = 0.0174532925f;
		
		/// <summary>
		/// Starts the arena and waits until a tick's Updated satisfies the condition, then stops it
		/// </summary>
		static void Run (Arena arena, Func<ArenaUpdatedEventArgs, bool> until)
		{
			// Updated is raised while the test thread is blocked in Wait, so the handler signals
			// through this event.
			ManualResetEventSlim done = new ManualResetEventSlim ();
			arena.Updated += (sender, e) => {
				if (until (e)) {
					done.Set ();
				}
			};
			arena.Start ();
			try {
				Assert.True (done.Wait (TimeSpan.FromSeconds (20)), "the arena never got there");
			} finally {
				// Stopping in finally keeps a failed or timed-out wait from leaving the arena
				// ticking into the next test.
				arena.Stop ();
			}
		}
		
		static Arena ArenaWith (params Bot[] bots)
		{
			Arena arena = new Arena ();
			foreach (Bot bot in bots) {
				arena.AddRobot (bot);
			}
			return arena;
		}
		
		static Body BodyOf (ArenaUpdatedEventArgs e, IRobot robot)
		{
			// Robot bodies are found by their Tag holding the robot; this yields null if no body
			// carries it.
			return e.Bodies.FirstOrDefault (body => body.Tag == robot);
		}
		
		static void Place (Body body, float x, float y)
		{
			body.State.Position.Linear = new Vector2D (x, y);
			// Zeroing the velocity keeps a body where it was put, so calling this on every tick
			// holds it fixed.
			body.State.Velocity.Linear = new Vector2D (0, 0);
		}
		
		[Fact]
		public void AddedRobotsAreRegisteredPlacedInsideAndInitializedOnce ()
		{
			Bot a = new Bot (), b = new Bot ();
			Arena arena = ArenaWith (a, b);
			List<Body> bodies = null;
			Run (arena, e => {
				bodies = e.Bodies.ToList ();
				return a.Steps > 5;
			});
			
			// The engine numbers bodies by their index in Bodies, so two robots get 0 and 1.
			Assert.Equal (new[] { 0, 1 }, bodies.Select (body => body.ID));
			Assert.NotEqual (bodies [0].State.Position.Linear, bodies [1].State.Position.Linear);
			foreach (Body body in bodies) {
				Assert.InRange (body.State.Position.Linear.X, 0, arena.Size.Width);
				Assert.InRange (body.State.Position.Linear.Y, 0, arena.Size.Length);
			}
			foreach (Bot bot in new[] { a, b }) {
				Assert.Equal (100.0f, bot.Health);
				Assert.Equal (1, bot.Initialized);
			}
		}
		
		[Fact]
		public void ThrottleMovesTheRobotAlongItsHeadingTurnedByTheWheels ()
		{
			Bot bot = new Bot { OnStep = b => { b.Throttle (1); b.Turn (30); } };
			float speed = 0, told = 0;
			Vector2D position = new Vector2D ();
			Run (ArenaWith (bot), e => {
				Body body = BodyOf (e, bot);
				if (bot.Steps == 0) {
					// The body is moved to the origin only before the first step, after which the
					// throttle and turn take over.
					Place (body, 0, 0);
					return false;
				}
				position = body.State.Position.Linear;
				speed = body.State.Velocity.Linear.Magnitude;
				told = bot.Speed;
				return position.Magnitude > 0.005f;
			});
			
			// Atan2 of X over Y measures the heading from the y axis toward x, the convention
			// Vector2D.Angle uses, so 30 degrees of turn gives a 30 degree bearing.
			Assert.Equal (30 * ToRad, MathHelper.Atan2 (position.X, position.Y), 2);
			Assert.True (speed > 0);
			Assert.Equal (speed, told);
		}
		
		[Theory]
		[InlineData (0, 0, 100, true)]
		[InlineData (0, 100, 0, false)]
		[InlineData (0, 0, 2000, false)]
		[InlineData (270, -100, 0, true)]
		public void ScanReportsARobotInTheArcAndInRange (float turret, float x, float y, bool found)
		{
			// With the scanner at the origin and a 10 degree arc: a target 100 along y with turret
			// 0 is seen, one 100 along x is outside the arc, one at 2000 is out of range, and
			// turret 270 points along negative x toward (-100, 0).
			Bot scanner = new Bot { OnStep = b => { b.TurnTurret (turret); b.Scan (10); } }, target = new Bot ();
			int targetId = -1;
			Run (ArenaWith (scanner, target), e => {
				Place (BodyOf (e, scanner), 0, 0);
				Place (BodyOf (e, target), x, y);
				targetId = BodyOf (e, target).ID;
				return scanner.Scans > 2;
			});
			
			if (found) {
				Assert.Equal (new[] { targetId }, scanner.ScanIds);
				Assert.Equal (100, scanner.ScanDistances [0], 2);
				Assert.Equal (0, scanner.ScanAngles [0], 3);
			} else {
				Assert.Empty (scanner.ScanIds);
			}
		}
		
		[Fact]
		public void BulletsDamageTheTargetAndVanishAndTheCooldownSpacesShots ()
		{
			Bot shooter = new Bot { OnStep = b => { b.TurnTurret (90); b.Shoot (5); } }, target = new Bot ();
			int tick = 0;
			List<Body> bullets = new List<Body> ();
			List<int> shotTicks = new List<int> ();
			float angle = 0, healthWhenGone = 0;
			bool gone = false;
			Run (ArenaWith (shooter, target), e => {
				tick++;
				Place (BodyOf (e, shooter), 0, 0);
				Place (BodyOf (e, target), 30, 0);
				// Bullets are told apart by the type tag 2 that DoShoot gives them; each new one
				// records the tick it first appeared.
				foreach (Body body in e.Bodies.Where (body => (byte)body.Tags ["type"] == 2 && !bullets.Contains (body))) {
					if (bullets.Count == 0) {
						angle = body.State.Velocity.Linear.Angle;
					}
					bullets.Add (body);
					shotTicks.Add (tick);
				}
				// A bullet leaves Bodies once it has hit something, so the target's health is read
				// on the first tick it is missing.
				if (bullets.Count > 0 && !gone && !e.Bodies.Contains (bullets [0])) {
					gone = true;
					healthWhenGone = target.Health;
				}
				return gone && bullets.Count > 1;
			});
			
			// Turret 90 plus a 5 degree shot offset makes the bullet travel at 95 degrees.
			Assert.Equal (95 * ToRad, angle, 3);
			Assert.Equal (96.6f, healthWhenGone, 3);
			// DoShoot sets a cooldown of 30 after each shot, so the second bullet appears 30 to 40
			// ticks after the first.
			Assert.InRange (shotTicks [1] - shotTicks [0], 30, 40);
		}
		
		[Fact]
		public void CollidingRobotsTakeDamageFromTheirSpeedsAndTheDeadAreIgnored ()
		{
			Bot a = new Bot ();
			Bot b = new Bot { OnStep = bot => { if (!bot.Alive) bot.Throttle (1); } };
			bool placed = false;
			int stepsDead = 0;
			object throttle = null;
			Run (ArenaWith (a, b), e => {
				Body bodyA = BodyOf (e, a), bodyB = BodyOf (e, b);
				if (!placed) {
					placed = true;
					Place (bodyA, 0, 0);
					// They start 20 apart, closing at 50 each, so they meet head on within a few
					// ticks.
					Place (bodyB, 0, 20);
					bodyA.State.Velocity.Linear = new Vector2D (0, 50);
					bodyB.State.Velocity.Linear = new Vector2D (0, -50);
					// B starts at 5 health, so a hit costing both robots 10 leaves it at -5, dead,
					// while A keeps 90.
					bodyB.Tags ["health"] = 5.0f;
				}
				throttle = bodyB.Tags ["throttle"];
				// B only throttles once dead; six more ticks check that the throttle tag stays at
				// 0.
				return !b.Alive && ++stepsDead > 5;
			});
			
			Assert.Equal (90.0f, a.Health, 3);
			Assert.True (a.Alive);
			Assert.Equal (-5.0f, b.Health, 3);
			Assert.Equal (0.0f, throttle);
		}
		
		[Fact]
		public void UpdatedBringsBodiesScansAndDtUntilStop ()
		{
			Bot bot = new Bot { OnStep = b => b.Scan (90) };
			Arena arena = ArenaWith (bot);
			ArenaUpdatedEventArgs last = null;
			Vector2D position = new Vector2D ();
			Run (arena, e => {
				// The first ticks may carry no scan results, so those are skipped until one
				// arrives.
				if (e.ScanAngles == null || e.ScanAngles.Length == 0) {
					return false;
				}
				last = e;
				position = BodyOf (e, bot).State.Position.Linear;
				return true;
			});
			
			Assert.Equal (1, last.Bodies.Count);
			Assert.Equal (90 * ToRad, last.ScanAngles [0], 5);
			Assert.Equal (position.X, last.ScanPositions [0].Linear.X);
			Assert.Equal (position.Y, last.ScanPositions [0].Linear.Y);
			Assert.Equal (0.0f, last.ScanPositions [0].Angular);
			Assert.True (last.Dt > 0);
			
			ManualResetEventSlim more = new ManualResetEventSlim ();
			int steps = bot.Steps;
			arena.Updated += (sender, e) => more.Set ();
			// After Stop no Updated should arrive within 300 ms and the bot should take no further
			// step.
			Assert.False (more.Wait (300));
			Assert.Equal (steps, bot.Steps);
		}
		
		[Fact]
		public void TurretTurnsAndShotsAreRefusedWhileScanning ()
		{
			Bot bot = new Bot ();
			bot.OnStep = b => {
				// The scan is issued first, so the turret turn and shot that follow in the same
				// step should be refused.
				if (b.Steps == 1) {
					b.Scan (10);
					b.TurnTurret (90);
					b.Shoot (0);
				}
			};
			object turret = null;
			bool shot = false;
			Run (ArenaWith (bot), e => {
				Body body = BodyOf (e, bot);
				turret = body.Tags ["turret"];
				// With a single robot in the arena, any second body can only be a bullet.
				shot |= e.Bodies.Count > 1;
				return bot.Steps > 5;
			});
			
			Assert.Equal (0.0f, turret);
			Assert.False (shot);
		}
		
		[Fact]
		public void CommandArgumentsAreClampedAndConvertedToRadians ()
		{
			// Throttle is clamped to the range -1 to 1.
			Assert.Equal (1.0f, new ThrottleCommandIssuedEventArgs (2).NewThrottle);
			Assert.Equal (-1.0f, new ThrottleCommandIssuedEventArgs (-2).NewThrottle);
			Assert.Equal (0.5f, new ThrottleCommandIssuedEventArgs (0.5f).NewThrottle);
			
			// Turns are capped at 60 degrees either way, turret turns wrap 450 round to 90, shot
			// offsets are capped at 5 degrees, and scan arcs become positive and are capped at
			// 360.
			Assert.Equal (60 * ToRad, new TurnCommandIssuedEventArgs (90).Offset, 5);
			Assert.Equal (-60 * ToRad, new TurnCommandIssuedEventArgs (-90).Offset, 5);
			Assert.Equal (30 * ToRad, new TurnCommandIssuedEventArgs (30).Offset, 5);
			
			Assert.Equal (90 * ToRad, new TurnTurretCommandIssuedEventArgs (450).Offset, 5);
			Assert.Equal (-30 * ToRad, new TurnTurretCommandIssuedEventArgs (-30).Offset, 5);
			
			Assert.Equal (5 * ToRad, new ShootCommandIssuedEventArgs (10).Offset, 5);
			Assert.Equal (-5 * ToRad, new ShootCommandIssuedEventArgs (-10).Offset, 5);
			
			Assert.Equal (90 * ToRad, new ScanCommandIssuedEventArgs (-90).Angle, 5);
			Assert.Equal (360 * ToRad, new ScanCommandIssuedEventArgs (720).Angle, 5);
		}
	}
}
