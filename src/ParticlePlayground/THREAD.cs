using UnityEngine;

namespace ParticlePlayground
{
	/// <summary>Enumeration for the thread method options.</summary>
	public enum ThreadMethod
	{
		NoThreads,		//No Threads: Will not use threads on any system. (Threading disabled)
		OnePerSystem,	//One Per System: Will use one thread per system. (Recommended to use with at least two systems with large point count)
		OneForAll,		//One For All: Will use one thread per system. (Will break into multiple threads if more than one thread can be used)
		Automatic,		//Automatic: Will evaluate depending on amount of threads available. (Recommended unless one specific below)
	}
	
	/// <summary>Enumeration for the thread local method options for system components.</summary>
	public enum ThreadMethodComponent
	{
		/// <summary>
		/// Marks where multithreading starts; use it on a single component only.
		/// </summary>
		InsideParticleCalculation,	//Inside Particle calculation: Component is not multi-threaded and will mark the start of the multi-threading. Should always be used on one component only.
		OnePerSystem,				//One Per System: Will use one thread per system. (Recommended to use with at least two systems with large point count.)
		OneForAll,					//One For All: Will use one thread per system. (Will break into multiple threads if more than one thread can be used.)
	}

	/// <summary>Enumeration for the thread local method options for system components.</summary>
	public enum ThreadMethodLocal
	{
		Inherit,	//Inherit: Will inherit the settings from the system component above.
		NoThreads,	//No Threads: Will not use threads on any system. (Threading disabled.)
		OnePerSystem,//One Per System: Will use one thread per system. (Recommended to use with at least two systems with large point count.)
		OneForAll,	//One For All: Will use one thread per system. (Will break into multiple threads if more than one thread can be used.)
	}
}
