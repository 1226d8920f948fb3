using Bullet;
using Bullet.sys;
using OpenTK;
using System;
using System.Runtime.InteropServices;

namespace Bullet
{
  public static class Time
  {
    [DllImport("kernel32.dll")]
    private static extern uint GetTickCount();

    [DllImport("KERNEL32")]
    private static extern bool QueryPerformanceCounter(
      out long lpPerformanceCount);

    [DllImport("Kernel32.dll")]
    private static extern bool QueryPerformanceFrequency(out long lpFrequency);

    private static long lastTicks = Environment.TickCount;

    private static double elapsedSeconds = 0;

    private static int fpsCount = 0;

    //\Placed at the beginning of the game. Delta Time Initialization 1.
    private static System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

    //\Placed at the beginning of the game. Delta Time Initialization 2.
    private static long qpcLast = 0;

    //\Nano Seconds in a second
    private static decimal multiplier = 1000000000;

    //\Placed at the beginning of the game. Watch Stopper.
    private static long watchTime;

    public static double dDelta = 0;

    //\Delta Time (SW)
    private static long swLast = System.Diagnostics.Stopwatch.GetTimestamp();

    private static long frequency;

    //\FPS VAR
    public static int FPS { get; private set; }

    public static float Delta { get; private set; }

    public static float Total { get; private set; }

    /// <summary>
    /// Sets up the performance counter and restarts the stopwatch; call once before the first
    /// frame.
    /// </summary>
    public static void Init()
    {
      //\Delta Time Initialization
      QueryPerformanceFrequency(out frequency);
      QueryPerformanceCounter(out qpcLast);
      stopwatch.Restart();
    }

    internal static void Update()
    {
      //\SW
      long Now = System.Diagnostics.Stopwatch.GetTimestamp();
      // Capped at 1/60 s, so after a 50 ms stall the step is still about 0.0167 s, and nothing
      // moves faster than one 60 fps frame.
      long delta = Now - swLast;
      double seconds = (double)delta / System.Diagnostics.Stopwatch.Frequency;
      // FPS counts the frames of each second of real, uncapped time.
      fpsCount++;
      elapsedSeconds += seconds;
      if (elapsedSeconds >= 1)
      {
        FPS = fpsCount;
        fpsCount = 0;
        elapsedSeconds = 0;
      }
      if (seconds >= 1.0 / 60)
        seconds = 1.0 / 60;
      dDelta = seconds;
      Delta = (float)(dDelta);
      swLast = Now;

      lastTicks = GetTickCount();
      // Adds up the capped step, so after stalls Total runs behind wall-clock time.
      Total += (float)(dDelta);
    }

    public static void StartWatch()
    {
      watchTime = GetTickCount();
    }

    public static float StopWatch()
    {
      // Returns seconds, not milliseconds: 1500 ticks between start and stop gives 1.5.
      return (float)((GetTickCount() - watchTime) / 1000.0);
    }
  }
}
