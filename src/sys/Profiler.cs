/*
 * An empty class that has only a parameterless constructor and no state.
 */
namespace Bullet.sys
{
	class Profiler
	{
		public Profiler()
		{
		
		}
	}
}
