using System;

namespace BattleBots
{
	/// <summary>
	/// Interface between the robot and the matchmaker.
	/// </summary>
	public interface IRobot
	{
		#region Events

		/// <summary>
		/// Commands are given in degrees and converted to radians by the event args. CommandManager
		/// detaches these events during each Arena tick, so a command raised then has no handler.
		/// </summary>
		event EventHandler<ThrottleCommandIssuedEventArgs> ThrottleCommand;
		/// <summary>
		/// Turn offsets are clamped to ±60°. Turret offsets wrap at 360° and are refused while a
		/// scan is pending.
		/// </summary>
		event EventHandler<TurnCommandIssuedEventArgs> TurnCommand;
		event EventHandler<TurnTurretCommandIssuedEventArgs> TurnTurretCommand;
		event EventHandler<ShootCommandIssuedEventArgs> ShootCommand;
		event EventHandler<ScanCommandIssuedEventArgs> ScanCommand;

		#endregion

		/// <summary>
		/// Initialize the robot
		/// </summary>
		void Initialize();
		
		#region Variables readonly
		
		/// <summary>
		/// The robot's identifier
		/// </summary>
		string Name { get; }
		/// <summary>
		/// The setters below are written by Arena from body state. Angles and speeds arrive in the
		/// physics engine's units.
		/// </summary>
		string Author { get; }
		string Description { get; }
		string Version { get; }
		
		#endregion
		
		#region Variables readwrite read by robot, written by controlling board/driver
		
		/// <summary>
		/// The robot's linear speed
		/// </summary>
		float Speed { set; }
		/// <summary>
		/// The robot's movement heading
		/// </summary>
		float Direction { set; }
		/// <summary>
		/// The robot's destination heading
		/// </summary>
		float Heading { set; }
		
		/// <summary>
		/// The robot's angular speed
		/// </summary>
		float RotationalSpeed { set; }
		
		/// <summary>
		/// The robot's health (0 - 100)
		/// </summary>
		float Health { set; }
		/// <summary>
		/// Whether or not the robot is alive
		/// </summary>
		bool Alive { set; }
		/// <summary>
		/// The time before the robot can perform an action, relative to 60 seconds
		/// </summary>
		float CooldownTimer { set; }
		
		#endregion
		
		/// <summary>
		/// Called when a scan is completed
		/// </summary>
		/// <param name="id">An array of the IDs scanned</param>
		/// <param name="angle">An array of the angles of the scanned objects, relative to 0</param>
		/// <param name="distance">An array of the distances of the cans objects</param>
		/// <param name="direction">An array of the directions of the scanned objects</param>
		/// <param name="speed">An array of the speeds of the scanned objects</param>
		void OnScanComplete (Int32[] id, float[] angle, float[] distance, float[] direction, float[] speed);

		/// <summary>
		/// Called every (60/updatesPerSecond - (in Arena.cs)) seconds to command decision making.
		/// </summary>
		/// <param name="dt">The amount of time passed (relative to (60/updatesPerSecond)</param>
		void Step (float dt);
	}
}
