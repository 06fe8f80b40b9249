// Stand-in for Physics2D.NET, written from BattleBots' own calls: it holds only the types and members
// that src/ calls, and moves circular bodies, limits their speeds and pushes apart those that touch.
using System;
using System.Collections;
using System.Collections.Generic;
using AdvanceMath;
using Physics2DDotNet.Collections;
using Physics2DDotNet.Detectors;
using Physics2DDotNet.PhysicsLogics;
using Physics2DDotNet.Shapes;
using Physics2DDotNet.Solvers;

namespace Physics2DDotNet
{
	/// <summary>
	/// Where a body is and how it moves
	/// </summary>
	public class PhysicsState
	{
		public ALVector2D Position;
		public ALVector2D Velocity;
	}
	
	/// <summary>
	/// The mass of a body
	/// </summary>
	public class MassInfo
	{
		internal float Mass;
		
		public static MassInfo FromSolidCylinder (float mass, float radius)
		{
			MassInfo info = new MassInfo ();
			info.Mass = mass;
			return info;
		}
	}
	
	/// <summary>
	/// How a body bounces; this stand-in's bodies slide without friction
	/// </summary>
	public class Coefficients
	{
		internal float Restitution;
		
		public Coefficients (float restitution, float staticFriction, float dynamicFriction)
		{
			this.Restitution = restitution;
		}
	}
	
	/// <summary>
	/// How long something stays in the engine
	/// </summary>
	public class Lifespan
	{
		/// <summary>
		/// Once set, the body leaves the engine at the end of the update
		/// </summary>
		public bool IsExpired { get; set; }
	}
	
	/// <summary>
	/// The two bodies that touch
	/// </summary>
	public class Contact
	{
		public Body Body1 { get; internal set; }
		public Body Body2 { get; internal set; }
	}
	
	public class CollisionEventArgs : EventArgs
	{
		public Contact Contact { get; internal set; }
	}
	
	public class UpdatedEventArgs : EventArgs
	{
	}
	
	/// <summary>
	/// A rigid body of the engine
	/// </summary>
	public class Body
	{
		public Body (PhysicsState state, IShape shape, MassInfo massInfo, Coefficients coefficients, Lifespan lifetime)
		{
			this.State = state;
			this.Shape = (CircleShape)shape;
			this.MassInfo = massInfo;
			this.Coefficients = coefficients;
			this.Lifetime = lifetime;
			this.Tags = new Dictionary<string, object> ();
			this.ID = -1;
		}
		
		public event EventHandler Added;
		public event EventHandler PositionChanged;
		public event EventHandler<CollisionEventArgs> Collided;
		
		public PhysicsState State { get; private set; }
		public Lifespan Lifetime { get; private set; }
		public Dictionary<string, object> Tags { get; private set; }
		public object Tag { get; set; }
		
		/// <summary>
		/// The body's index in the engine's Bodies
		/// </summary>
		public int ID { get; internal set; }
		
		internal CircleShape Shape;
		internal MassInfo MassInfo;
		internal Coefficients Coefficients;
		internal Vector2D Force;
		
		/// <summary>
		/// Adds a force at the center; it stays until ClearForces
		/// </summary>
		public void ApplyForce (Vector2D force)
		{
			this.Force.X += force.X;
			this.Force.Y += force.Y;
		}
		
		public void ClearForces ()
		{
			this.Force = new Vector2D ();
		}
		
		internal void OnAdded ()
		{
			if (this.Added != null) {
				this.Added (this, EventArgs.Empty);
			}
		}
		
		internal void OnPositionChanged ()
		{
			if (this.PositionChanged != null) {
				this.PositionChanged (this, EventArgs.Empty);
			}
		}
		
		internal void OnCollided (Body other)
		{
			if (this.Collided != null) {
				CollisionEventArgs e = new CollisionEventArgs ();
				e.Contact = new Contact { Body1 = this, Body2 = other };
				this.Collided (this, e);
			}
		}
	}
	
	/// <summary>
	/// Moves the bodies and settles their collisions
	/// </summary>
	public class PhysicsEngine
	{
		private List<Body> m_Bodies = new List<Body> ();
		private List<Body> m_Pending = new List<Body> ();
		private List<VelocityLimitLogic> m_Logics = new List<VelocityLimitLogic> ();
		
		public PhysicsEngine ()
		{
			this.Bodies = new ReadOnlyThreadSafeCollection<Body> (this.m_Bodies);
		}
		
		public event EventHandler<UpdatedEventArgs> Updated;
		
		public SequentialImpulsesSolver Solver { get; set; }
		public BruteForceDetector BroadPhase { get; set; }
		public ReadOnlyThreadSafeCollection<Body> Bodies { get; private set; }
		
		public void AddLogic (VelocityLimitLogic logic)
		{
			this.m_Logics.Add (logic);
		}
		
		/// <summary>
		/// Queues a body: it joins Bodies at the next Update
		/// </summary>
		public void AddBody (Body body)
		{
			lock (this.m_Bodies) {
				this.m_Pending.Add (body);
			}
		}
		
		public void Clear ()
		{
			lock (this.m_Bodies) {
				this.m_Bodies.Clear ();
				this.m_Pending.Clear ();
			}
		}
		
		/// <summary>
		/// Advances the bodies by dt seconds
		/// </summary>
		public void Update (float dt, float trueDt)
		{
			List<Body> added, bodies;
			lock (this.m_Bodies) {
				added = new List<Body> (this.m_Pending);
				this.m_Pending.Clear ();
				foreach (Body body in added) {
					body.ID = this.m_Bodies.Count;
					this.m_Bodies.Add (body);
				}
				bodies = new List<Body> (this.m_Bodies);
			}
			foreach (Body body in added) {
				body.OnAdded ();
			}
			
			foreach (Body body in bodies) {
				PhysicsState state = body.State;
				state.Velocity.Linear.X += body.Force.X / body.MassInfo.Mass * dt;
				state.Velocity.Linear.Y += body.Force.Y / body.MassInfo.Mass * dt;
				foreach (VelocityLimitLogic logic in this.m_Logics) {
					logic.Apply (state);
				}
				state.Position.Linear.X += state.Velocity.Linear.X * dt;
				state.Position.Linear.Y += state.Velocity.Linear.Y * dt;
				state.Position.Angular += state.Velocity.Angular * dt;
				body.OnPositionChanged ();
			}
			
			foreach (Body[] pair in this.BroadPhase.Detect (bodies)) {
				pair [0].OnCollided (pair [1]);
				this.Solver.Solve (pair [0], pair [1]);
			}
			
			lock (this.m_Bodies) {
				this.m_Bodies.RemoveAll (body => body.Lifetime.IsExpired);
				for (int i = 0; i < this.m_Bodies.Count; i++) {
					this.m_Bodies [i].ID = i;
				}
			}
			
			if (this.Updated != null) {
				this.Updated (this, new UpdatedEventArgs ());
			}
		}
	}
}

namespace Physics2DDotNet.Shapes
{
	public interface IShape
	{
	}
	
	/// <summary>
	/// A circle; this stand-in collides it as a true circle, whatever its vertex count
	/// </summary>
	public class CircleShape : IShape
	{
		internal float Radius;
		
		public CircleShape (float radius, int vertexCount)
		{
			this.Radius = radius;
		}
	}
}

namespace Physics2DDotNet.PhysicsLogics
{
	/// <summary>
	/// Caps the linear and angular speed of every body while its lifespan lasts
	/// </summary>
	public class VelocityLimitLogic
	{
		private float m_MaxLinearSpeed, m_MaxAngularSpeed;
		private Lifespan m_Lifetime;
		
		public VelocityLimitLogic (float maxLinearSpeed, float maxAngularSpeed, Lifespan lifetime)
		{
			this.m_MaxLinearSpeed = maxLinearSpeed;
			this.m_MaxAngularSpeed = maxAngularSpeed;
			this.m_Lifetime = lifetime;
		}
		
		internal void Apply (PhysicsState state)
		{
			if (this.m_Lifetime.IsExpired) {
				return;
			}
			float speed = state.Velocity.Linear.Magnitude;
			if (speed > this.m_MaxLinearSpeed) {
				state.Velocity.Linear.X *= this.m_MaxLinearSpeed / speed;
				state.Velocity.Linear.Y *= this.m_MaxLinearSpeed / speed;
			}
			state.Velocity.Angular = Math.Clamp (state.Velocity.Angular, -this.m_MaxAngularSpeed, this.m_MaxAngularSpeed);
		}
	}
}

namespace Physics2DDotNet.Detectors
{
	/// <summary>
	/// Tests every pair of bodies for overlap
	/// </summary>
	public class BruteForceDetector
	{
		internal List<Body[]> Detect (List<Body> bodies)
		{
			List<Body[]> pairs = new List<Body[]> ();
			for (int i = 0; i < bodies.Count; i++) {
				for (int j = i + 1; j < bodies.Count; j++) {
					float distance = (bodies [j].State.Position.Linear - bodies [i].State.Position.Linear).Magnitude;
					if (distance < bodies [i].Shape.Radius + bodies [j].Shape.Radius) {
						pairs.Add (new Body[] { bodies [i], bodies [j] });
					}
				}
			}
			return pairs;
		}
	}
}

namespace Physics2DDotNet.Solvers
{
	/// <summary>
	/// Separates two overlapping bodies and bounces them off each other
	/// </summary>
	public class SequentialImpulsesSolver
	{
		internal void Solve (Body first, Body second)
		{
			PhysicsState a = first.State, b = second.State;
			Vector2D difference = b.Position.Linear - a.Position.Linear;
			float distance = difference.Magnitude;
			// The normal from the first body to the second; along y when both stand on one point
			float nx = distance > 0 ? difference.X / distance : 0.0f;
			float ny = distance > 0 ? difference.Y / distance : 1.0f;
			float inverseA = 1 / first.MassInfo.Mass, inverseB = 1 / second.MassInfo.Mass;
			
			// Each moves back by its share of the overlap
			float overlap = (first.Shape.Radius + second.Shape.Radius - distance) / (inverseA + inverseB);
			Push (ref a.Position.Linear, nx, ny, -overlap * inverseA);
			Push (ref b.Position.Linear, nx, ny, overlap * inverseB);
			
			// An impulse along the normal while they close in
			float closing = (b.Velocity.Linear.X - a.Velocity.Linear.X) * nx + (b.Velocity.Linear.Y - a.Velocity.Linear.Y) * ny;
			if (closing >= 0) {
				return;
			}
			float restitution = first.Coefficients.Restitution * second.Coefficients.Restitution;
			float impulse = -(1 + restitution) * closing / (inverseA + inverseB);
			Push (ref a.Velocity.Linear, nx, ny, -impulse * inverseA);
			Push (ref b.Velocity.Linear, nx, ny, impulse * inverseB);
		}
		
		private static void Push (ref Vector2D vector, float nx, float ny, float amount)
		{
			vector.X += nx * amount;
			vector.Y += ny * amount;
		}
	}
}

namespace Physics2DDotNet.Collections
{
	/// <summary>
	/// A live, read only view of a list that the engine changes under its lock
	/// </summary>
	public class ReadOnlyThreadSafeCollection<T> : IEnumerable<T>
	{
		private List<T> m_List;
		
		internal ReadOnlyThreadSafeCollection (List<T> list)
		{
			this.m_List = list;
		}
		
		public T this [int index] {
			get {
				lock (this.m_List) {
					return this.m_List [index];
				}
			}
		}
		
		public int Count {
			get {
				lock (this.m_List) {
					return this.m_List.Count;
				}
			}
		}
		
		/// <summary>
		/// Enumerates a copy taken under the lock
		/// </summary>
		public IEnumerator<T> GetEnumerator ()
		{
			lock (this.m_List) {
				return new List<T> (this.m_List).GetEnumerator ();
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator ()
		{
			return this.GetEnumerator ();
		}
	}
}
