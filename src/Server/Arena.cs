using System;
using System.Collections.Generic;
using Physics2DDotNet;
using Physics2DDotNet.PhysicsLogics;
using Physics2DDotNet.Solvers;
using Physics2DDotNet.Detectors;
using Physics2DDotNet.Shapes;
using AdvanceMath;
using AdvanceMath.Geometry2D;

namespace BattleBots
{
	/// <summary>
	/// Represents a rectangle
	/// </summary>
	public class Rectangle
	{
		private float m_Length, m_Width;
		
		public Rectangle (float length, float width)
		{
			m_Length = length;
			m_Width = width;
		}
		
		public float Length
		{
			get { return m_Length; }
			set { m_Length = value; }
		}
		
		public float Width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}
	}
	
	/// <summary>
	/// Represents a 2D battle arena for robots
	/// </summary>
	public partial class Arena : IDisposable
	{
		/// <summary>
		/// The damage taken from a collision of one speed unit.
		/// </summary>
		private const float collision_damage = 0.1f;
		
		public Arena ()
		{
			engine = new PhysicsEngine ();
			engine.Solver = new SequentialImpulsesSolver ();
			engine.BroadPhase = new BruteForceDetector ();
			// Every body is capped at linear speed 100 and angular speed 30. This also bounds
			// collision damage: two robots at the cap deal each other at most (100 + 100) * 0.1 =
			// 20.
			engine.AddLogic (new VelocityLimitLogic (100.0f, 30.0f, new Lifespan ()));
			engine.Updated += OnUpdated;
			
			// Robots is assigned by its field initializer before this body runs, so the manager
			// shares this dictionary and sees robots added later.
			m_Manager = new CommandManager (engine, Robots);
		}
		
		/// <summary>
		/// Raised after the arena has been updated by one tick
		/// </summary>
		public event EventHandler<ArenaUpdatedEventArgs> Updated;
		
		/// <summary>
		/// Gets the size of the board
		/// </summary>
		public Rectangle Size { get { return m_Size; } }
		
		/// <summary>
		/// Adds an IRobot to the arena.
		/// The robot's combat characteristics will be set at default
		/// </summary>
		public void AddRobot (IRobot robot)
		{
			Body body = new Body (new PhysicsState (), RobotShape, RobotMass, RobotCoefficients, new Lifespan ());
			body.PositionChanged += OnPositionChange;
			body.Collided += OnCollision;
			
			// Set all the internal tags
			body.Tags.Add ("type", (byte)1);
			body.Tags.Add ("health", 100.0f);
			body.Tags.Add ("turret", 0.0f);
			body.Tags.Add ("wheels", 0.0f);
			body.Tags.Add ("scanning", false);
			body.Tags.Add ("scanangle", 0.0f);
			body.Tags.Add ("shooting", false);
			body.Tags.Add ("shootoffset", 0.0f);
			body.Tags.Add ("timer", 0.0f);
			body.Tags.Add ("throttle", 0.0f);
			
			// Add body
			this.engine.AddBody (body);
			// RobotAdded reads Tag as the IRobot, so Tag must be set before the engine raises
			// Added.
			body.Tag = robot;
			body.Added += RobotAdded;
		}
		
		/// <summary>
		/// Called when one of the arena's bodies is updated
		/// </summary>
		void OnUpdated (object sender, UpdatedEventArgs e)
		{
			// Rase the event
			if (this.Updated != null) {
				// OnUpdated runs inside engine.Update, before update() rebuilds the scan arrays.
				// They therefore come from the previous tick and are null before the first tick
				// finishes.
				Updated (this, new ArenaUpdatedEventArgs (this.engine.Bodies, this.scanPositions, this.scanAngles, lastDT));
			}
		}
		
		/// <summary>
		/// Raised when a body is added to the engine
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void RobotAdded (object sender, EventArgs e)
		{
			Body body = sender as Body;
			
			// Add to proper collections
			Robots.Add (body.ID, body.Tag as IRobot);
			
			Console.WriteLine ("Robot Added: " + body.ID);
			
			// Randomize the location
			this.RandomizeLocation (body);
			
			// Reset health
			this.Robots [body.ID].Health = 100.0f;
			body.Tags ["health"] = 100.0f;
			
			this.Robots [body.ID].Speed = 0.0f;
			
			this.Robots [body.ID].Initialize ();
		}
		
		/// <summary>
		/// Clears all the robots from the arena
		/// </summary>
		public void ClearRobots ()
		{
			Robots.Clear ();
			engine.Clear ();
		}
		
		/// <summary>
		/// Starts the arena simulation
		/// </summary>
		public void Start ()
		{
			this.m_Manager.Start ();
			// Start and Stop can be repeated because Stop disposes the timer and each Start
			// creates a new one.
			m_Timer = new PhysicsTimer (new PhysicsCallback (update), 1 / 1000.0f);
			m_Timer.IsRunning = true;
		}
		
		void track (object sender, EventArgs e)
		{
			Body body = sender as Body;
			Console.WriteLine ("Object #" + body.ID + " @ " + body.State.Position);
		}
		
		/// <summary>
		/// Updates the arena simulation
		/// </summary>
		private void update (float dt, float actualTime)
		{
			// Command handlers stay detached while tags are read and the engine steps, so a robot
			// cannot change a body's tags mid-tick. They are reattached before Step, so commands
			// issued from Step take effect at once.
			this.lastDT = dt;
			
			// Stop issuing commands
			this.m_Manager.Stop ();
			
			this.tick++;
			
			Console.WriteLine ("Update #" + this.tick);
			
			// Each key is used directly as an index into engine.Bodies. Throttle in [-1, 1]
			// becomes a force of up to 20 along heading plus wheel offset. X uses Sin and Y uses
			// Cos, so angle 0 pushes along +Y, matching the Atan2(X, Y) scan bearings.
			foreach (int id in Robots.Keys) {
				IRobot robot = Robots [id];
				Body body = this.engine.Bodies [id];
				
				Console.WriteLine ("\t\t*" + robot.Name + "*");
				Console.WriteLine ("\t\t   Position: " + body.State.Position.ToString ());
				Console.WriteLine ("\t\t   Health: " + body.Tags ["health"].ToString ());
				Console.WriteLine ("\t\t   Throttle: " + body.Tags ["throttle"].ToString ());
				Console.WriteLine ("\t\t   Wheels: " + body.Tags ["wheels"].ToString ());
				Console.WriteLine ("\t\t   Turret: " + body.Tags ["turret"].ToString ());
				Console.WriteLine ("\t\t   Scanning: " + body.Tags ["scanning"].ToString ());
				Console.WriteLine ("\t\t   Shooting: " + body.Tags ["shooting"].ToString ());
				
				// Handle shooting
				if ((bool)body.Tags ["shooting"]) {
					this.DoShoot (body);
				}
				
				// Perform timestep on the Robots's coordinates
				
				float actualthrottle = (float)body.Tags ["throttle"] * 20.0f;
				
				
				
				// Throw away past data
				body.ClearForces ();
				
				
				// Calculate the current turn angle
				body.ApplyForce (
					new Vector2D (
                            MathHelper.Sin (body.State.Position.Angular + (float)body.Tags ["wheels"]) * actualthrottle, 
                            MathHelper.Cos (body.State.Position.Angular + (float)body.Tags ["wheels"]) * actualthrottle
                        )
				);
				
				// Subtract off the past time
				body.Tags ["timer"] = (float)body.Tags ["timer"] - (60.0f / this.updatesPerSecond) * this.speedRatio;
				// With the defaults the timer drops by 60 / 60 * 1 = 1 per tick. Scan and shoot
				// commands are refused while it is above zero.
				robot.CooldownTimer = (float)body.Tags ["timer"];
			}
			
			// Step the objects
			this.engine.Update (dt * this.speedRatio, actualTime);
			
			// Restart issuing commands
			this.m_Manager.Start ();
			
			// Only scans that complete this tick are buffered for the next Updated event.
			List<float> scanAngleBuff = new List<float> ();
			List<ALVector2D> scanPosBuff = new List<ALVector2D> ();
			
			// Handle scan complete
			foreach (int id in Robots.Keys) {
				IRobot robot = Robots [id];
				Body body = this.engine.Bodies [id];
				
				// OnScan computed the results when the command arrived; they are reported here, at
				// the end of the following tick.
				if ((bool)body.Tags ["scanning"] &&
					 body.Tags.ContainsKey ("results") &&
					 body.Tags ["results"] != null) {
					// Reset the scanning flag
					body.Tags ["scanning"] = false;
					
					// Order of calculations is very important!
					float angle = (float)body.Tags ["turret"] + body.State.Position.Angular;
					
					// Get the results
					int[] ids = (int[])body.Tags ["results"];
					
					// Buffer GUI items
					scanAngleBuff.Add ((float)body.Tags ["scanangle"]);
					scanPosBuff.Add (new ALVector2D (angle, body.State.Position.Linear));
					
					int[] inter_id = new int[ids.Length];
					float[] inter_angle = new float[ids.Length];
					float[] inter_dist = new float[ids.Length];
					float[] inter_dir = new float[ids.Length];
					float[] inter_speed = new float[ids.Length];
					
					for (int i = 0; i < ids.Length; i++) {
						// Publish the rest of the information to the scan
						
						inter_id [i] = ids [i];
						
						Vector2D difference = this.engine.Bodies [inter_id [i]].State.Position.Linear - body.State.Position.Linear;
						
						// Calculate angle between objects
                        float fAngle = (float)Math.Atan2 (difference.X, difference.Y);
						
                        // IEEERemainder gives the bearing relative to the turret in [-π, π]. For
                        // example, -3.0 - 3.0 = -6.0 becomes 0.283.
                        inter_angle [i] = (float)Math.IEEERemainder (fAngle - angle, 2 * Math.PI);
						
						// Calculate the distance
						inter_dist [i] = difference.Magnitude;
						
						inter_dir [i] = this.engine.Bodies [inter_id [i]].State.Velocity.Linear.Angle;
						
						inter_speed [i] = this.engine.Bodies [inter_id [i]].State.Velocity.Linear.Magnitude;
					}
					
					// The five arrays are aligned by index and have one entry per scanned body.
					robot.OnScanComplete (inter_id, inter_angle, inter_dist, inter_dir, inter_speed);
				}
				
				// With the defaults, dt is 60 / 60 * 1 = 1.
				robot.Step (60.0f / this.updatesPerSecond * this.speedRatio);
			}
			
			// These arrays are carried by the Updated event raised during the next engine step.
			this.scanAngles = scanAngleBuff.ToArray ();
			this.scanPositions = scanPosBuff.ToArray ();
			
			this.m_Timer.IsRunning = true;
		}
		
		/// <summary>
		/// Stops the arena simulation
		/// </summary>
		public void Stop ()
		{
			this.m_Timer.Dispose ();
			this.m_Manager.Stop ();
		}

		public void Dispose()
		{
			this.ClearRobots ();
		}

		#region Collision Detection

		/// <summary>
		/// Called when a collision happens
		/// </summary>
		internal void OnCollision (object sender, CollisionEventArgs e)
		{
			// Determine the object types of the collision to ensure both are robots
			// before calling the collision logic
			if (!e.Contact.Body2.Tags.ContainsKey ("type") || !e.Contact.Body1.Tags.ContainsKey ("type")) {
				// Every body in the engine is expected to carry a "type" tag.
				throw new Exception ("Holy crap, there is a ghost!");
			}

			Body body1 = e.Contact.Body1;
			Body body2 = e.Contact.Body2;
			
			// Only robot bodies subscribe to Collided in AddRobot, so the sender's ID is expected
			// to be in Robots.
			Console.WriteLine ("Hit " + this.Robots [((Body)sender).ID].Name + " " + body1.ID + " " + body2.ID);
			
			// Both sides of a contact are handled, so two colliding robots each take damage.
			if ((byte)body1.Tags ["type"] == 1)
				this.RobotCollision (body1, body2);
			if ((byte)body2.Tags ["type"] == 1)
				this.RobotCollision (body2, body1);
			
			// Handle bullet removal
			
			if ((byte)body1.Tags ["type"] == 2)
				this.BulletCollision (body1);
			if ((byte)body2.Tags ["type"] == 2)
				this.BulletCollision (body2);
		}

		/// <summary>
		/// What happens when a robot gets collision with an object
		/// </summary>
		private void RobotCollision (Body robot, Body other)
		{
			// Called when something hits a robot
						
			if ((byte)other.Tags ["type"] == 2) {
				// Damage the robot accordingly
				this.DamageRobot (robot, 3.4f);
			}
			
			if ((byte)other.Tags ["type"] == 1 ||
				(byte)other.Tags ["type"] == 0) {
				// Damage is the sum of both speeds times 0.1. For example, robots at 30 and 10
				// each lose 4 health.
				this.DamageRobot (robot, (robot.State.Velocity.Linear.Magnitude + other.State.Velocity.Linear.Magnitude) * collision_damage);
			}
		}

		/// <summary>
		/// Deals an amount of damage to a robot
		/// </summary>
		/// <remarks>Also sets the robot as dead if the damage reduces its health to zero or less</remarks>
		private void DamageRobot (Body robot, float amount)
		{
			// Health can fall below zero. Alive is only ever cleared here.
			robot.Tags ["health"] = (float)robot.Tags ["health"] - amount;
			this.Robots [robot.ID].Health = (float)robot.Tags ["health"];
			if ((float)robot.Tags ["health"] <= 0.0f) {
				this.Robots [robot.ID].Alive = false;
			}
		}

		#endregion

		#region Helper Functions

		/// <summary>
		/// Called when a [robots] position changes
		/// </summary>
		private void OnPositionChange (object sender, EventArgs e)
		{
			Body b = sender as Body;
			if (b == null) {
				return;
			}
			// An unexpected boxed type under "type" skips the update instead of raising.
			try {
			
				// Check to see if it is a robot
				if (b.Tags.ContainsKey ("type") && (byte)b.Tags ["type"] == 1) {
					// Reset the robot's public variables to the new ones
					
					this.Robots [b.ID].Heading = b.State.Position.Angular;
					this.Robots [b.ID].Direction = b.State.Velocity.Linear.Angle;
					this.Robots [b.ID].Speed = b.State.Velocity.Linear.Magnitude;
					this.Robots [b.ID].RotationalSpeed = b.State.Velocity.Angular;
					
				}
			
			} catch (InvalidCastException) {
				// Fail silently
			}
		}

		#endregion

		Physics2DDotNet.PhysicsEngine engine;
		
		/// <summary>
		/// Registered BattleBots Robots
		/// </summary>
		Dictionary<int, IRobot> Robots = new Dictionary<int, IRobot> ();
		
		/// <summary>
		/// The current size of the arena
		/// </summary>
		Rectangle m_Size = new Rectangle (1000.0F, 1000.0F);
		
		/// <summary>
		/// The command manager, which handles routing IRobot events to pairs of physics bodies
		/// </summary>
		private CommandManager m_Manager;
		
		/// <summary>
		/// Helper objects
		/// </summary>
		private PhysicsTimer m_Timer;
		
		/// <summary>
		/// Base collision logics
		/// </summary>
		IShape RobotShape = new CircleShape (5.0f, 200);
		/// <summary>
		/// Mass info uses the same radius of 5 as RobotShape.
		/// </summary>
		MassInfo RobotMass = MassInfo.FromSolidCylinder (100.0f, 5.0f);
		Coefficients RobotCoefficients = new Coefficients (0.41f, 0.9f, 0.45f);
		
		/// <summary>
		/// The tick number
		/// </summary>
		private long tick;
		
		/// <summary>
		/// The number of updates per simulated second
		/// </summary>
		private int updatesPerSecond = 60;
		
		/// <summary>
		/// The simulation speed of the updates (per [[ticks#updatesPerSecond]]) (0 - 1)
		/// </summary>
		private float speedRatio = 1.0f;
		
		/// <summary>
		/// Time since last update.
		/// </summary>
		private float lastDT;
		
		/// <summary>
		/// Recent scan positions
		/// </summary>
		ALVector2D[] scanPositions;
		
		/// <summary>
		/// Recent scan radiuses
		/// </summary>
		float[] scanAngles;
	}
}
