namespace Performance
{
	/// <summary>
	/// One performance sample that PerformanceTracker collects for a segment.
	/// </summary>
	public abstract class Stat
	{
	}

	/// <summary>
	/// Average frame time of the sampled frames, in milliseconds.
	/// </summary>
	public class FrameRate : Stat
	{
		public float ms;
	}

	/// <summary>
	/// A named moment within a segment.
	/// </summary>
	public class Event : Stat
	{
		public string name;
	}

	/// <summary>
	/// How many objects of a kind were alive.
	/// </summary>
	public class ObjectCount : Stat
	{
		public int n;
	}
}
