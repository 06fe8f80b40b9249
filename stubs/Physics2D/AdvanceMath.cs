// Stand-in for AdvanceMath, the math library of Physics2D.NET, written from BattleBots' own calls:
// it holds only the types and members that src/ calls.
using System;

namespace AdvanceMath
{
	/// <summary>
	/// A 2D vector
	/// </summary>
	public struct Vector2D
	{
		public float X;
		public float Y;
		
		public Vector2D (float x, float y)
		{
			this.X = x;
			this.Y = y;
		}
		
		/// <summary>
		/// Gets the length of the vector
		/// </summary>
		public float Magnitude { get { return (float)Math.Sqrt (this.X * this.X + this.Y * this.Y); } }
		
		/// <summary>
		/// Gets the vector's heading: 0 along y, growing toward x, as BattleBots turns its forces
		/// </summary>
		public float Angle { get { return MathHelper.Atan2 (this.X, this.Y); } }
		
		public static Vector2D operator - (Vector2D left, Vector2D right)
		{
			return new Vector2D (left.X - right.X, left.Y - right.Y);
		}
		
		public override string ToString ()
		{
			return "(" + this.X + ", " + this.Y + ")";
		}
	}
	
	/// <summary>
	/// An angular and a linear part together: a position and heading, or a velocity and spin
	/// </summary>
	public struct ALVector2D
	{
		public float Angular;
		public Vector2D Linear;
		
		public ALVector2D (float angular, Vector2D linear)
		{
			this.Angular = angular;
			this.Linear = linear;
		}
		
		public override string ToString ()
		{
			return this.Linear + " @ " + this.Angular;
		}
	}
	
	/// <summary>
	/// Single precision math functions
	/// </summary>
	public static class MathHelper
	{
		public const float Pi = (float)Math.PI;
		
		public static float Sin (float angle)
		{
			return (float)Math.Sin (angle);
		}
		
		public static float Cos (float angle)
		{
			return (float)Math.Cos (angle);
		}
		
		public static float Atan2 (float y, float x)
		{
			return (float)Math.Atan2 (y, x);
		}
	}
}

namespace AdvanceMath.Geometry2D
{
	/// <summary>
	/// How a shape holds a point
	/// </summary>
	public enum ContainmentType
	{
		Disjoint,
		Contains
	}
	
	/// <summary>
	/// A circle that points are tested against
	/// </summary>
	public struct BoundingCircle
	{
		private Vector2D m_Center;
		private float m_Radius;
		
		public BoundingCircle (Vector2D center, float radius)
		{
			this.m_Center = center;
			this.m_Radius = radius;
		}
		
		/// <summary>
		/// Contains for a point within the radius, Disjoint for one outside it
		/// </summary>
		public ContainmentType Contains (Vector2D point)
		{
			return (point - this.m_Center).Magnitude <= this.m_Radius ? ContainmentType.Contains : ContainmentType.Disjoint;
		}
	}
}
