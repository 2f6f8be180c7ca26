/*
 * Holds node coordinates by id as two floats, latitude then longitude, while ways are rebuilt.
 * Init must be called before AddNode or GetNode. Dispose drops the dictionary and forces a
 * collection.
 */
using OsmSharp;
using LanraVia.Geo;
using System;
using System.Collections.Generic;

namespace CyterixCompiler
{
	class PbfNodeCache : IDisposable
	{
		Dictionary<long, float[]> _list;
		int _countNodes;

		public bool Init(int countnodes)
		{
			try
			{
				var bb = GC.GetTotalMemory(true);
				
				_list = new Dictionary<long, float[]>(countnodes);
				
				var bb1 = GC.GetTotalMemory(true) - bb;				
				
				Statistics = "NodeCache.Init: Memory used: " + Units.FormatSizeMem(bb1) + ", Nodes: " + countnodes.ToString("0,0");
				_countNodes = countnodes;
				return true;
			}
			catch (Exception ex)
			{
				Statistics = $"NodeCache.Init: Error: need ca. {Units.FormatSizeMem((long)countnodes * 29)} of memory for {countnodes.ToString("0,0")} nodes.{Environment.NewLine}{ex.Message}";
				return false;
			}
		}

		public string Statistics { get; private set; }

		public Node GetNode(long id)
		{
			// A new Node is built on each call, with coordinates at float precision.
			if (_list.ContainsKey(id))
			{
				var node = _list[id];
				return new Node { Id = id, Latitude = node[0], Longitude = node[1] };
			}
			return null;
		}

		public void AddNode(Node node)
		{			
			// Dictionary.Add throws if the same node id is added twice.
			_list.Add((long)node.Id, new float[] { (float)node.Latitude, (float)node.Longitude });
		}

		public void Dispose()
		{
			_list = null;
			GC.Collect();
		}
	}
}
