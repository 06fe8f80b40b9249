using System;
using Physics2DDotNet;
using Physics2DDotNet.Collections;
using Physics2DDotNet.Detectors;
using AdvanceMath;

namespace BattleBots
{
	/// <summary>
	/// Event argument for when objects in an arena update
	/// </summary>
	public class ArenaUpdatedEventArgs : EventArgs
	{
		/// <summary>
		/// Stored by reference; handlers read the same collection the engine holds.
		/// </summary>
		private ReadOnlyThreadSafeCollection<Body> m_Bodies;
		/// <summary>
		/// Parallel to ScanAngles: entry i of each describes the same completed scan. Each entry
		/// packs the absolute turret angle (turret offset plus body heading) with the scanner's
		/// position.
		/// </summary>
		private ALVector2D[] m_ScanPositions;
		private float[] m_ScanAngles;
		private float m_Dt;
		
		public ArenaUpdatedEventArgs (ReadOnlyThreadSafeCollection<Body> bodies,
			ALVector2D[] scanPositions,
			float[] scanAngles,
			float dt)
		{
			m_Bodies = bodies;
			m_ScanAngles = scanAngles;
			m_ScanPositions = scanPositions;
			m_Dt = dt;
		}
		
		/// <summary>
		/// Gets all the bodies being tracked
		/// </summary>
		public ReadOnlyThreadSafeCollection<Body> Bodies { get { return m_Bodies; } }
		/// <summary>
		/// Positions of robot radar systems for the most recent update
		/// </summary>
		public ALVector2D[] ScanPositions{ get { return m_ScanPositions; } }
		/// <summary>
		/// ANgles of scanners for the most recent update
		/// </summary>
		public float[] ScanAngles { get { return m_ScanAngles; } }
		/// <summary>
		/// Time since last update
		/// </summary>
		public float Dt { get { return m_Dt; } }
	}
}
