/*
 * Stand-in for the three kernel32 calls that Time and PerformanceCounter make (GetTickCount,
 * QueryPerformanceCounter, QueryPerformanceFrequency), which Mono has no library for. Built
 * as libkernel32.so beside Bullet.exe; App.config maps the kernel32 names to it. It reads the
 * machine's monotonic clock.
 */
#include <stdint.h>
#include <time.h>

static int64_t nanoseconds(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
}

/* Milliseconds since an arbitrary start, in 32 bits as Windows gives them. */
uint32_t GetTickCount(void)
{
    return (uint32_t)(nanoseconds() / 1000000);
}

/* The counter, in ticks of QueryPerformanceFrequency. */
int QueryPerformanceCounter(int64_t *count)
{
    *count = nanoseconds();
    return 1;
}

/* Ticks per second. */
int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}
