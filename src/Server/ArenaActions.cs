using System;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;
using AdvanceMath;

namespace BattleBots
{
	/// <summary>
	/// Placing robots, shooting and spent bullets
	/// </summary>
	public partial class Arena
	{
		/// <summary>
		/// The speed a bullet leaves its robot with.
		/// </summary>
		private const float bullet_speed = 100.0f;
		
		/// <summary>
		/// How far from the robot's center a bullet starts: just outside the robot's radius of 5.
		/// </summary>
		private const float bullet_distance = 7.0f;
		
		/// <summary>
		/// The time before a robot that has shot can act again, counted down in the main loop.
		/// </summary>
		private const float shoot_cooldown = 30.0f;
		
		/// <summary>
		/// Puts a body at a random point inside the arena
		/// </summary>
		private void RandomizeLocation (Body body)
		{
			body.State.Position.Linear = new Vector2D (MRandom.NextFloat (0.0f, this.Size.Width), MRandom.NextFloat (0.0f, this.Size.Length));
		}
		
		/// <summary>
		/// Fires one bullet along the robot's heading, turret and shot offset
		/// </summary>
		private void DoShoot (Body body)
		{
			float angle = body.State.Position.Angular + (float)body.Tags ["turret"] + (float)body.Tags ["shootoffset"];
			float x = MathHelper.Sin (angle), y = MathHelper.Cos (angle);
			
			PhysicsState state = new PhysicsState ();
			state.Position = new ALVector2D (angle, new Vector2D (body.State.Position.Linear.X + x * bullet_distance, body.State.Position.Linear.Y + y * bullet_distance));
			state.Velocity = new ALVector2D (0.0f, new Vector2D (x * bullet_speed, y * bullet_speed));
			
			Body bullet = new Body (state, BulletShape, BulletMass, BulletCoefficients, new Lifespan ());
			bullet.Tags.Add ("type", (byte)2);
			this.engine.AddBody (bullet);
			
			// One command fires one bullet, then the robot waits
			body.Tags ["shooting"] = false;
			body.Tags ["timer"] = shoot_cooldown;
		}
		
		/// <summary>
		/// A bullet that hit something is spent and leaves at the end of the update
		/// </summary>
		private void BulletCollision (Body bullet)
		{
			bullet.Lifetime.IsExpired = true;
		}
		
		/// <summary>
		/// Bullet collision logics
		/// </summary>
		IShape BulletShape = new CircleShape (1.0f, 20);
		MassInfo BulletMass = MassInfo.FromSolidCylinder (1.0f, 1.0f);
		Coefficients BulletCoefficients = new Coefficients (0.41f, 0.9f, 0.45f);
	}
}
