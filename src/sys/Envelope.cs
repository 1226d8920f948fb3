/*
 * Keeps a list of graphs sorted by start position, each wrapped with a length of 1. The
 * constructor adds graphs starting at 0 and 0.5, and every Add appends and then rebuilds the
 * order.
 */
using System.Collections.Generic;
using Bullet.sys;

namespace Bullet.sys
{
	public class Envelope
	{
		public List<GraphContainer> Graphs = new List<GraphContainer>();

		public Envelope()
		{
			Add(new Graph(0.5f,0.7f),0f);
			Add(new Graph(0.7f,0f), 0.5f);
		}

		public void Add(Graph graph, float pos)
		{
			Graphs.Add(new GraphContainer(graph,pos));
			OrderGraphs();
		}

		private void OrderGraphs()
		{
			// Insertion sort into a new list. A graph whose start equals an existing one goes in
			// before it.
			List<GraphContainer> l = new List<GraphContainer>();
			l.Add(Graphs[0]);

			int c = -1;
			for (int i = 1; i < Graphs.Count; i++)
			{
				for (int x = 0; x < l.Count; x++)
				{
					if (Graphs[i].Start > l[x].Start)
					{
						c = x;
					}
				}

				// After the last graph that starts earlier, or first where none does.
				l.Insert(c + 1, Graphs[i]);
				c = -1;
			}
			Graphs = l;
		}

		public class GraphContainer
		{
			public GraphContainer(Graph graph, float start)
			{
				Graph = graph;
				Length = 1f;
				Start = start;
			}

			public Graph Graph;
			public float Length;
			public float Start;
		}
	}
}
