/* Sample JSON string:
{
   "id": 1234,
   "min_fps": 10.2,
   "avg_fps": 15.6
   "max_fps": 20.7,
   "fps_spike_25": 6,
   "fps_spike_50": 3
   "load_time": "150"
   "min_memory": 1000,
   "avg_memory": 2000
   "max_memory": 3000,
   "start_memory": 4000
   "end_memory": 5000
   "duration": "120"
}*/

public struct PerformanceDataParams
{
	public string id;
	public float min_fps;
	public float avg_fps;
	public float max_fps;
	/// <summary>
	/// Spike counts are whole numbers, unlike the float measurements; memorySampleCount has no key
	/// in the sample JSON.
	/// </summary>
	public int fps_spike_25;
	public int fps_spike_50;
	public float load_time;
	public float min_memory;
	public float avg_memory;
	public float max_memory;
	public float start_memory;
	public float end_memory;
	public float duration;
	public int memorySampleCount;
}
