using System;
using System.Security.Cryptography;

namespace BattleBots
{
	/// <summary>
	/// Higher yielding, secure random number generator
	/// </summary>
	class MRandom
	{
		/// <summary>
		/// One provider is shared by every static method.
		/// </summary>
		private static RNGCryptoServiceProvider rand = new RNGCryptoServiceProvider ();

		public MRandom ()
		{
		}

		/// <summary>
		/// Returns a single byte
		/// </summary>
		/// <returns>The byte.</returns>
		public static byte NextByte ()
		{
			byte[] buf = new byte[1];
			rand.GetBytes (buf);
			return buf [0];
		}

		/// <summary>
		/// Returns an Integer with a uniform distribution between int.MinValue and int.MaxValue
		/// </summary>
		public static int NextInt ()
		{
			byte[] rnd = new byte[4];
			rand.GetBytes (rnd);
			return BitConverter.ToInt32 (rnd, 0);
		}
		
		/// <summary>
		/// Returns an Integer with a nonuniform distribution with a range of MaxValue - MinValue
		/// </summary>
		public static int NextInt (int MinValue, int MaxValue)
		{
			byte[] rnd = new byte[4];
			rand.GetBytes (rnd);
			double randInt = BitConverter.ToUInt32 (rnd, 0);
			// Dividing by 2^32 - 1 maps 0 to MinValue and all-ones to MaxValue. After truncation,
			// NextInt(0, 10) returns 10 only for that single all-ones value.
			randInt /= 4294967295.0;
			randInt *= (double)MaxValue - MinValue;
			randInt += MinValue;
			return (int)randInt;
		}
		
		/// <summary>
		/// Returns a Float with a nonuniform distribution with a range of MaxValue - MinValue
		/// </summary>
		/// <returns>A floating point number between MinValue and MaxValue</returns>
		public static float NextFloat (float MinValue, float MaxValue)
		{
			byte[] rnd = new byte[4];
			rand.GetBytes (rnd);
			double randFlt = BitConverter.ToUInt32 (rnd, 0);
			randFlt /= 4294967295.0;
			randFlt *= (double)MaxValue - MinValue;
			randFlt += MinValue;
			return (float)randFlt;
		}
		public static float NextFloat ()
		{
			byte[] rnd = new byte[4];
			rand.GetBytes (rnd);
			// Four random bytes are reinterpreted as a float bit pattern, so any float can result,
			// including NaN and infinities.
			return BitConverter.ToSingle (rnd, 0);
		}
	}
	
}
