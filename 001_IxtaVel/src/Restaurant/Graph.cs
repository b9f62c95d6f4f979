using System;
using System.Collections.Generic;
using System.Linq;

namespace Restaurant
{
	/// <summary>
	/// Undirected graph with costs on its links, and the shortest paths (Dijkstra) from one node to
	/// the others. FloorLayout makes one node per floor cell, linked where a customer can walk.
	/// </summary>
	public class Graph: ICloneable
	{
		readonly Dictionary<int, int>[] links;
		/// <summary>
		/// Node the paths were calculated from; -1 when none are (any link change drops them).
		/// </summary>
		int source = -1;
		int[] previous;

		public Graph(int numNodes)
		{
			links = new Dictionary<int, int>[numNodes];
			for(var i=0; i<numNodes; ++i){
				links[i] = new Dictionary<int, int>();
			}
		}

		bool IsNode(int node)
		{
			return 0 <= node && node < links.Length;
		}

		/// <summary>
		/// Links two nodes both ways; nodes out of the graph are ignored.
		/// </summary>
		public void LinkNodes(int a, int b, int cost)
		{
			if(!IsNode(a) || !IsNode(b) || a == b){
				return;
			}
			links[a][b] = cost;
			links[b][a] = cost;
			source = -1;
		}

		public void UnlinkNodes(int a, int b)
		{
			if(!IsNode(a) || !IsNode(b)){
				return;
			}
			links[a].Remove(b);
			links[b].Remove(a);
			source = -1;
		}

		/// <summary>
		/// Shortest path from start to goal, both included; null when goal can not be reached.
		/// </summary>
		public int[] CalculatePath(int start, int goal)
		{
			CalculateAllPath(start);
			return GetPath(goal);
		}

		/// <summary>
		/// Calculates the shortest paths from start to every node, for GetPath.
		/// </summary>
		public void CalculateAllPath(int start)
		{
			source = -1;
			if(!IsNode(start)){
				return;
			}
			var distance = Enumerable.Repeat(int.MaxValue, links.Length).ToArray();
			previous = Enumerable.Repeat(-1, links.Length).ToArray();
			var done = new bool[links.Length];
			distance[start] = 0;
			while(true){
				var node = -1;
				for(var i=0; i<links.Length; ++i){
					if(!done[i] && distance[i] != int.MaxValue && (node == -1 || distance[i] < distance[node])){
						node = i;
					}
				}
				if(node == -1){
					break;
				}
				done[node] = true;
				foreach(var link in links[node]){
					var d = distance[node] + link.Value;
					if(d < distance[link.Key]){
						distance[link.Key] = d;
						previous[link.Key] = node;
					}
				}
			}
			source = start;
		}

		/// <summary>
		/// Path from the node of the last CalculateAllPath to goal, both included; null when goal
		/// can not be reached.
		/// </summary>
		public int[] GetPath(int goal)
		{
			if(source == -1){
				DebugUtil.LogError("calculate the paths first.");
				return null;
			}
			if(!IsNode(goal) || (goal != source && previous[goal] == -1)){
				return null;
			}
			var path = new List<int>();
			for(var node = goal; node != -1; node = previous[node]){
				path.Add(node);
			}
			path.Reverse();
			return path.ToArray();
		}

		public object Clone()
		{
			var clone = new Graph(links.Length);
			for(var i=0; i<links.Length; ++i){
				foreach(var link in links[i]){
					clone.links[i][link.Key] = link.Value;
				}
			}
			return clone;
		}
	}
}
