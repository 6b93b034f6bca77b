// Stand-in for SharpNeatLib's FastRandom: a seeded xorshift generator, the same seed giving the same sequence.
namespace SharpNeatLib.Maths
{
	public class FastRandom
	{
		const double REAL_UNIT_INT = 1.0 / ((double)int.MaxValue + 1.0);
		uint x, y = 842502087, z = 3579807591, w = 273326509;

		public FastRandom(int seed) { x = (uint)seed; }

		// lowerBound to upperBound, upperBound excluded
		public int Next(int lowerBound, int upperBound)
		{
			uint t = x ^ (x << 11);
			x = y; y = z; z = w;
			w = (w ^ (w >> 19)) ^ (t ^ (t >> 8));
			return lowerBound + (int)(REAL_UNIT_INT * (int)(0x7FFFFFFF & w) * (upperBound - lowerBound));
		}
	}
}
