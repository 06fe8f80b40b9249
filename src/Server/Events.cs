using System;
using System.Runtime.CompilerServices;

namespace BattleBots
{
	/// <summary>
	/// Event arguments for a change in throttle
	/// </summary>
	public class ThrottleCommandIssuedEventArgs : EventArgs
	{
		private float m_NewThrottle;
		/// <summary>
		/// Clamped to [-1, 1]. Arena scales it to a force of up to 20.
		/// </summary>
		public ThrottleCommandIssuedEventArgs (float newThrottle)
		{
			// Ensure that it is between -1 and 1
			if (newThrottle < -1.0f) {
				newThrottle = -1.0f;
			} else if (newThrottle > 1.0f) {
				newThrottle = 1.0f;
			}
			m_NewThrottle = newThrottle;
		}
		
		public float NewThrottle { get { return m_NewThrottle; } }
	}
	
	/// <summary>
	/// Event arguments for a turn offset
	/// </summary>
	public class TurnCommandIssuedEventArgs : EventArgs
	{
		/// <summary>
		/// π / 180, converting degrees to radians.
		/// </summary>
		private const float ToRad = 0.0174532925f;
		
		private float m_Offset;
		public TurnCommandIssuedEventArgs (float offset)
		{
			// Limit the offset to 60 degrees
			if (offset > 60.0f) {
				offset = 60.0f;
			} else if (offset < -60.0f) {
				offset = -60.0f;
			}
			// Convert from degrees to radians
			m_Offset = offset * ToRad;
		}
		
		public float Offset { get { return m_Offset; } }
	}
	
	/// <summary>
	/// Event arguments for a turret turn offset
	/// </summary>
	public class TurnTurretCommandIssuedEventArgs : EventArgs
	{
		private const float ToRad = 0.0174532925f;
		
		private float m_Offset;
		public TurnTurretCommandIssuedEventArgs (float offset)
		{
			// % keeps the sign, so -450 becomes -90. The result lies in (-360, 360) degrees before
			// conversion.
			offset = offset % 360;
			m_Offset = offset * ToRad;
		}
		
		public float Offset { get { return m_Offset; } }
	}
	/// <summary>
	/// Event arguments for a shoot command
	/// </summary>
	public class ShootCommandIssuedEventArgs : EventArgs
	{
		private const float ToRad = 0.0174532925f;
		
		private float m_Offset;
		/// <summary>
		/// Clamped to ±5° before conversion to radians.
		/// </summary>
		public ShootCommandIssuedEventArgs (float offset)
		{
			// Limit the offset to +- 5 degrees
			if (offset > 5.0f) {
				offset = 5.0f;
			} else if (offset < -5.0f) {
				offset = -5.0f;
			}
			
			m_Offset = offset * ToRad;
		}
		
		public float Offset { get { return m_Offset; } }
	}
	
	/// <summary>
	/// Event arguments for a scan command
	/// </summary>
	public class ScanCommandIssuedEventArgs : EventArgs
	{
		private const float ToRad = 0.0174532925f;
		
		private float m_Angle;
		/// <summary>
		/// The result lies in [0, 2π] radians. Zero is allowed and is passed to CalculateScan
		/// unchanged.
		/// </summary>
		public ScanCommandIssuedEventArgs (float angle)
		{
			// Only the absolute value of the angle makes sense
			angle = Math.Abs (angle);
			
			// Limit the angle to 360 degrees
			if (angle > 360.0f) {
				angle = 360.0f;
			}
			
			m_Angle = angle * ToRad;
		}
		
		public float Angle { get { return m_Angle; } }
	}
}
