using System;
using System.Collections.Generic;

using Physics2DDotNet;
using AdvanceMath;
using AdvanceMath.Geometry2D;

namespace BattleBots
{
	/// <summary>
	/// Handles commands from the robots
	/// </summary>
	public class CommandManager
	{
		public CommandManager (Physics2DDotNet.PhysicsEngine engine, Dictionary<int, IRobot> robots)
		{
			this.Engine = engine;
			this.Robots = robots;
		}
		
		/// <summary>
		/// Starts issuing commands
		/// </summary>
		public void Start ()
		{
			// Arena calls Start and Stop around every tick. Each Start must follow a Stop, or
			// handlers would be attached twice and run twice per command.
			foreach (IRobot robot in this.Robots.Values) {
				robot.ScanCommand += this.OnScan;
				robot.ShootCommand += this.OnShoot;
				robot.ThrottleCommand += this.OnThrottle;
				robot.TurnCommand += this.OnTurn;
				robot.TurnTurretCommand += this.OnTurretTurn;
			}
		}
		
		/// <summary>
		/// Resets issuing commands
		/// </summary>
		public void Stop ()
		{
			foreach (IRobot robot in this.Robots.Values) {
				robot.ScanCommand -= this.OnScan;
				robot.ShootCommand -= this.OnShoot;
				robot.ThrottleCommand -= this.OnThrottle;
				robot.TurnCommand -= this.OnTurn;
				robot.TurnTurretCommand -= this.OnTurretTurn;
			}
		}
		
		/// <summary>
		/// Linear scan over Robots; returns -1 when the robot is not registered.
		/// </summary>
		private int ReverseLookup (IRobot robot)
		{
			foreach (KeyValuePair<int, IRobot> pair in this.Robots) {
				if (pair.Value == robot)
					return pair.Key;
			}
			return -1;
		}
		
		/// <summary>
		/// A scan needs a living robot off cooldown. Results are computed now and reported at the
		/// end of the next Arena tick.
		/// </summary>
		private void OnScan (object sender, ScanCommandIssuedEventArgs e)
		{
			IRobot robot = sender as IRobot;
			if (robot == null) {
				return;
			}
			
			// Translate objects
			Body body = this.Engine.Bodies [this.ReverseLookup (robot)];
			
			// Only pass on commands from alive robots
			if ((float)body.Tags ["health"] <= 0) {
				return;
			}
			
			// Only accept commands off cooldown
			if ((float)body.Tags ["timer"] > 0) {
				return;
			}
			
			// Set the scan angle
			body.Tags ["scanangle"] = e.Angle;
			// Start the scan
			body.Tags ["scanning"] = true;
			// Set the output to an (int[])[] for each object within the angle
			if (body.Tags.ContainsKey ("results"))
				body.Tags ["results"] = CalculateScan (body, e.Angle);
			else
				body.Tags.Add ("results", CalculateScan (body, e.Angle));
			
			if (body.Tags ["results"] == null) {
				body.Tags ["scanning"] = false;
			}
			// Timer is decreased in the main loop
		}
		
		private void OnShoot (object sender, ShootCommandIssuedEventArgs e)
		{
			IRobot robot = sender as IRobot;
			if (robot == null) {
				return;
			}
			
			// Translate objects
			Body body = this.Engine.Bodies [this.ReverseLookup (robot)];
			
			// Only pass on commands from alive robots
			if ((float)body.Tags ["health"] <= 0) {
				return;
			}
			
			// Shooting is refused while a scan is pending.
			if ((bool)body.Tags ["scanning"]) {
				return;
			}
			
			// Only accept commands off cooldown
			if ((float)body.Tags ["timer"] > 0) {
				return;
			}
			
			// Activate shooting
			body.Tags ["shootoffset"] = e.Offset;
			body.Tags ["shooting"] = true;
			// Shooting is done in the main loop
		}
		
		/// <summary>
		/// Throttle, turn and turret commands are not gated by the cooldown timer.
		/// </summary>
		private void OnThrottle (object sender, ThrottleCommandIssuedEventArgs e)
		{
			IRobot robot = sender as IRobot;
			if (robot == null) {
				return;
			}
			
			// Translate objects
			Body body = this.Engine.Bodies [this.ReverseLookup (robot)];
			
			// Only pass on commands from alive robots
			if ((float)body.Tags ["health"] <= 0) {
				return;
			}
			
			// Set the throttle
			body.Tags ["throttle"] = e.NewThrottle;
		}
		
		private void OnTurn (object sender, TurnCommandIssuedEventArgs e)
		{
			IRobot robot = sender as IRobot;
			if (robot == null) {
				return;
			}
			
			// Translate objects
			Body body = this.Engine.Bodies [this.ReverseLookup (robot)];
			
			// Only pass on commands from alive robots
			if ((float)body.Tags ["health"] <= 0) {
				return;
			}
			
			// Set the offset
			body.Tags ["wheels"] = e.Offset;
		}
		
		private void OnTurretTurn (object sender, TurnTurretCommandIssuedEventArgs e)
		{
			IRobot robot = sender as IRobot;
			if (robot == null) {
				return;
			}
			
			// Translate objects
			Body body = this.Engine.Bodies [this.ReverseLookup (robot)];
			
			// Only pass on commands from alive robots
			if ((float)body.Tags ["health"] <= 0) {
				return;
			}
			
			// Ignore if scanning is on
			if ((bool)body.Tags ["scanning"]) {
				return;
			}
			
			// Set the turret offset
			body.Tags ["turret"] = e.Offset;
		}

		/// <summary>
		/// Calculates the scan for an object.
		/// </summary>
		/// <returns>The indices of the objects within the scan.</returns>
		private int[] CalculateScan (Body body, float angle)
		{
            // Absolute turret direction: turret offset plus body heading.
            float OffsetAngle = (float)body.Tags["turret"] + body.State.Position.Angular;
            // The angle is in radians, and the radius shrinks as the scan widens. For example, 10°
            // = 0.1745 rad gives 500 / (0.0873 * π) ≈ 1824, while 360° gives about 50.7.
            float ScanRadius = 500.0f / ((angle / 2) * MathHelper.Pi);

            AdvanceMath.Geometry2D.BoundingCircle Scan = new BoundingCircle(body.State.Position.Linear,ScanRadius);
            List<int> RobotsInScan = new List<int>();
			foreach(int i in Robots.Keys)
			{
				if(i == body.ID)
					continue;
				
				Body RobotBody = this.Engine.Bodies[i];
				
				// Check if containted in the scanning circle
				if(Scan.Contains(RobotBody.State.Position.Linear) == ContainmentType.Disjoint)
					continue;
								
				Vector2D distance = RobotBody.State.Position.Linear - body.State.Position.Linear;
				// Calculate angle between objects
				float AngleBetween = MathHelper.Atan2(distance.X,distance.Y);
				// Hack, account for weird error
                if (Math.Abs(AngleBetween - (2 * MathHelper.Pi)) < 1e-6)
					AngleBetween = 0;
				
				// A body counts if its bearing is within half the scan angle on either side of the
				// turret.
				if(Math.Abs(Math.IEEERemainder(AngleBetween - OffsetAngle, 2 * MathHelper.Pi)) > (angle / 2))
				{
					// Outside of scan angle
					continue;
				}
				
                RobotsInScan.Add(i);
            }

            // Returns body IDs, not positions in any array.
            return RobotsInScan.ToArray();
		}

		/// <summary>
		/// All the robots under management of this command manager
		/// </summary>
		Dictionary<int, IRobot> Robots;
		/// <summary>
		/// All the objects in the physics engine
		/// </summary>
		PhysicsEngine Engine;
	}
}
