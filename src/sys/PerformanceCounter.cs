/*
 * Times code with the Windows high-resolution counter. Start and Stop record raw ticks, and
 * Duration turns their difference into nanoseconds per iteration.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Bullet.sys
{
	public class PerformanceCounter
	{
		[DllImport("KERNEL32", EntryPoint = "QueryPerformanceCounter")]
		private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

		[DllImport("Kernel32.dll", EntryPoint = "QueryPerformanceFrequency")]
		private static extern bool QueryPerformanceFrequency(out long lpFrequency);

		private decimal multiplier = (decimal)1e9;
		private long start;
		private long stop;
		private long frequency;

		public PerformanceCounter()
		{
			// A false result stops construction with a Win32Exception.
			if (!QueryPerformanceFrequency(out frequency))
			{
				throw new Win32Exception();
			}
		}

		public void Start()
		{
			QueryPerformanceCounter(out start);
		}
		public void Stop()
		{
			QueryPerformanceCounter(out stop);
		}

		public double Duration(int iterations)
		{
			// Ticks times 1e9 divided by ticks per second gives nanoseconds. For example, 5000
			// ticks at 10,000,000 per second over 10 iterations gives 50000. Zero iterations gives
			// infinity or NaN, not an exception.
			return ((stop - start) * (double)multiplier / frequency) / iterations;
		}
	}
}
