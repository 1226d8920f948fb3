/*
 * Keeps a static queue of loadable objects filled through Enqueue and a load fraction from two
 * counters. Init calls the buffer-swap callback, so SwapBuffer must be assigned before Init runs.
 */
using System;
using System.Collections.Generic;

using OpenTK.Graphics.OpenGL;

using Bullet.Interfaces;

namespace Bullet
{
	public class Loader
	{
		public bufferSwap SwapBuffer = null;

		private int loadCount = 0;
		private int objectsToLoad = 0;

		private static List<ILoadable> loadingQueue = new List<ILoadable>();

		/// <summary>
		/// Gives 0 while no objects are counted, which avoids dividing by zero; 3 of 4 loaded gives
		/// 0.75.
		/// </summary>
		protected float Progress { get { return objectsToLoad == 0 ? 0f : (float)loadCount / objectsToLoad; } }

		public virtual void Init()
		{
			SwapBuffer.Invoke();
		}

		public static void Update()
		{
			
		}

		public virtual void Render()
		{

		}

		public virtual void Draw()
		{
			
		}

		public static void Enqueue(ILoadable obj)
		{
			loadingQueue.Add(obj);
		}

		public delegate void bufferSwap();
		private delegate void loadDelegate();
	}
}
