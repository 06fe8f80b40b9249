/*
 * A minimal IRobot that ignores every value the arena pushes into it. On each Step it raises a
 * 10-degree scan and a half-throttle command, and it prints each scan result.
 */
using System;

namespace BattleBots
{
	/// <summary>
	/// Testing robot
	/// </summary>
	public class TestRobot : IRobot
	{
		public TestRobot ()
		{
		}
		
		#region IRobot implementation 
		public event EventHandler<ThrottleCommandIssuedEventArgs> ThrottleCommand;
		public event EventHandler<TurnCommandIssuedEventArgs> TurnCommand;
		public event EventHandler<TurnTurretCommandIssuedEventArgs> TurnTurretCommand;
		public event EventHandler<ShootCommandIssuedEventArgs> ShootCommand;
		public event EventHandler<ScanCommandIssuedEventArgs> ScanCommand;
		
		public string Name { get { return "Test Robot"; } }
		public string Author { get { return "Alex Example"; } }
		public string Description { get { return "A simple test"; } }
		public string Version { get { return "1"; } }
		
		public float Speed { set {} }
		public float Direction { set {} }
		public float Heading { set {} }
		public float RotationalSpeed { set {} }
		
		public float Health { set {} }
		public bool Alive { set {} }
		public float CooldownTimer { set {} }
		
		private int t;
		
		public void Initialize ()
		{
		}
		
		/// <summary>
		/// The arrays are parallel, so index i describes the same scanned robot in each.
		/// </summary>
		public void OnScanComplete (int[] id, float[] angle, float[] distance, float[] direction, float[] speed)
		{
			for (int i = 0; i < id.Length; i++) {
				Console.WriteLine ("Scanned Robot #" + id [i] + " Distance: " + distance [i] + " Angle: " + angle [i]);
			}
			
			// Blocks until a key is pressed, but only when the scan found at least one robot.
			if (id.Length > 0)
				Console.ReadKey ();
		}
		
		public void Step (float dt)
		{
			// Issue scan command
			if (this.ScanCommand != null) {
				this.ScanCommand (this, new ScanCommandIssuedEventArgs (10.0f));
			}
			
			if (this.ThrottleCommand != null) {
				// 0.5 is inside the -1 to 1 range, so it is not clamped.
				this.ThrottleCommand (this, new ThrottleCommandIssuedEventArgs (0.5f));
			}
		}
		#endregion
	}
}
