using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the point sorting methods.</summary>
	public enum SORTINGC
	{
		Scrambled,			//Scrambled: Sorts the points in a random manner.
		ScrambledLinear,	//Scrambled, Linear Burst: Sorts the points in a random manner but in a linear fashion over time.
		Burst,				//Burst: Sorts the points linearly but bursts the points out during emission.
		Linear,				//Linear: Sorts the points in a linear fashion from target start to end positions.
		Reversed,			//Reversed: Sorts the points in a reversed linear fashion from target end to start positions.
		/// <summary>
		/// Nearest-neighbour modes sort by distance to an object or position; reversed emits the
		/// farthest first.
		/// </summary>
		NearestNeighbor,	//Nearest Neighbor: Sorts the points by nearest neighbor to another object or position.
		NearestNeighborReversed, //Nearest Neighbor, Reversed: Sorts the points in reverse nearest neighbor fashion. (Furthest away points first)
		/// <summary>
		/// Custom relies on OnIndex events from script.
		/// </summary>
		Custom, //Custom: Allows for scripting of the sorting using OnIndex events.
	}
}
