/*
 * Implements IRobot for the tests: it counts initializations and steps, keeps the last scan
 * results, and on each step runs an OnStep action that a test sets. Its command methods raise the
 * matching events, which is how the arena receives commands.
 */
using System;
using BattleBots;

namespace BattleBots.Tests
{
	/// <summary>
	/// A robot as authors write them: it records what the arena tells it and commands what a test asks
	/// </summary>
	public class Bot : IRobot
	{
		public event EventHandler<ThrottleCommandIssuedEventArgs> ThrottleCommand;
		public event EventHandler<TurnCommandIssuedEventArgs> TurnCommand;
		public event EventHandler<TurnTurretCommandIssuedEventArgs> TurnTurretCommand;
		public event EventHandler<ShootCommandIssuedEventArgs> ShootCommand;
		public event EventHandler<ScanCommandIssuedEventArgs> ScanCommand;
		
		public string Name { get { return "Bot"; } }
		public string Author { get { return "Tests"; } }
		public string Description { get { return "A robot driven by a test"; } }
		public string Version { get { return "1"; } }
		
		/// <summary>
		/// The arena writes these; the throttle test compares Speed with the body's actual speed.
		/// </summary>
		public float Speed { get; set; }
		public float Direction { get; set; }
		public float Heading { get; set; }
		public float RotationalSpeed { get; set; }
		public float Health { get; set; }
		public bool Alive { get; set; } = true;
		public float CooldownTimer { get; set; }
		
		/// <summary>
		/// Counted so a test can check that Initialize runs exactly once per robot.
		/// </summary>
		public int Initialized;
		public int Steps;
		public int Scans;
		public int[] ScanIds;
		public float[] ScanAngles;
		public float[] ScanDistances;
		public Action<Bot> OnStep = bot => { };
		
		public void Initialize ()
		{
			this.Initialized++;
		}
		
		public void OnScanComplete (int[] id, float[] angle, float[] distance, float[] direction, float[] speed)
		{
			// Only the latest scan's arrays are kept; directions and speeds are not recorded.
			this.ScanIds = id;
			this.ScanAngles = angle;
			this.ScanDistances = distance;
			this.Scans++;
		}
		
		public void Step (float dt)
		{
			// Steps is raised before OnStep runs, so it reads 1 during the first step.
			this.Steps++;
			this.OnStep (this);
		}
		
		public void Throttle (float throttle)
		{
			// Raised without a null check, so a command only works once something has subscribed
			// to this event.
			this.ThrottleCommand (this, new ThrottleCommandIssuedEventArgs (throttle));
		}
		
		public void Turn (float offset)
		{
			this.TurnCommand (this, new TurnCommandIssuedEventArgs (offset));
		}
		
		public void TurnTurret (float offset)
		{
			this.TurnTurretCommand (this, new TurnTurretCommandIssuedEventArgs (offset));
		}
		
		public void Shoot (float offset)
		{
			this.ShootCommand (this, new ShootCommandIssuedEventArgs (offset));
		}
		
		public void Scan (float angle)
		{
			this.ScanCommand (this, new ScanCommandIssuedEventArgs (angle));
		}
	}
}
