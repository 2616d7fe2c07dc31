using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
#if UNITY_IOS
using SynUnityUtils;
#endif
using DorvaDex;
using DorvaDex.Data;
using static DorvaDex.AbstractManagers;
using Performance;
using TMPro;
using UnityEngine;

//----------------------------------------------------

/// <summary>
/// Cross platform way to track app performance.
/// </summary>
public class PerformanceTracker : SynapseBehaviourSingleton<PerformanceTracker> {
	public struct ReportData {
		public string TestName;
		public int ObjectCount;

		public float FPS;
		public float Memory;

		public string FormattedReport {
			get { return string.Format("FPS: {0:0.0}\nMemory: {1:0.0}", FPS, Memory); }
		}
	}

	public ReportData Report;
	int frameTimesIndex;

	[DllImport("__Internal")]
	public static extern Int32 _GetRealMemoryUsageBytes();
	
	private static AndroidJavaClass synapseUtility;

	private TextMeshProUGUI fpsValue;
	private TextMeshProUGUI memValue;

	private class SegmentData
	{
		public string id;

		public int frameCount = 0;
		public float frameTime = 0f;
		public int fpsSpike25Count = 0;
		public int fpsSpike50Count = 0;
		public float minFrameTime = float.PositiveInfinity;
		public float maxFrameTime = 0;

		public int memSampleCount = 0;
		public long memSampleBytes = 0;
		public float minMemory = float.PositiveInfinity;
		public float maxMemory = 0f;

		public float startMemory;
		public float endMemory;

		public float previousSampleTime;
		public float beginTime;
		public float loadTime;

		public void SampleFrameTime()
		{
			frameCount++;
			frameTime += Time.unscaledDeltaTime;
			minFrameTime = Mathf.Min(minFrameTime, Time.unscaledDeltaTime);
			maxFrameTime = Mathf.Max(maxFrameTime, Time.unscaledDeltaTime);
			
			float avg = frameTime / frameCount;
			if ( frameCount > 50  )
			{
				if ( Time.unscaledDeltaTime > avg*1.5f )
				{
					fpsSpike50Count++;
				}
				if ( Time.unscaledDeltaTime > avg*1.25f )
				{
					fpsSpike25Count++;
				}
			}
		}

		public void SampleMemory()
		{
			if ( Time.realtimeSinceStartup - previousSampleTime < 10 ) {
				return;
			}
			previousSampleTime = Time.realtimeSinceStartup;
			
			long mem = GetRealMemoryUsageBytes();
			memSampleCount++;
			memSampleBytes += mem;
			minMemory = Mathf.Min(minMemory, mem);
			maxMemory = Mathf.Max(maxMemory, mem);
		}
	}

	private List<SegmentData> reportingSegments = new List<SegmentData>();

	#region metered data...gathered on every frame update

	private List<Stat> statistics = new List<Stat>();

	private float[] frameTimes = new float[25];

	#endregion

	#region FPS stuff

	public float FrameTime
	{
		get
		{
			float totalTime = 0;
			for (int i = 0; i < frameTimes.Length; ++i) {
				totalTime += frameTimes[i];
			}
			return totalTime / frameTimes.Length;
		}
	}

	public float FPS
	{
		get {
			return 1000f / FrameTime;
		}
	}

	#endregion

	private static long bytesPerMB = (1024 * 1024);

	public static long GetRealMemoryUsageBytes()
	{
		long memory = -bytesPerMB;
		return memory;
	}

	#region Phase Metrics

	private SegmentData GetSegmentData(string id)
	{
		for (int i = 0; i < reportingSegments.Count; i++)
		{
			if ( reportingSegments[i].id == id )
			{
				return reportingSegments[i];
			}
		}
		
		return null;
	}

	void UpdateReportingData()
	{
		for (int i = 0; i < reportingSegments.Count; i++) {
			reportingSegments[i].SampleFrameTime();
			reportingSegments[i].SampleMemory();
		}
	}
	
	public void BeginReporting(string id)
	{
		SegmentData segment = GetSegmentData(id);
		if ( segment != null )
		{
			// Don't start segment again. 
			return; 
		}
		
		segment = new SegmentData();
		segment.id = id;
		segment.beginTime = Time.realtimeSinceStartup;
		segment.startMemory = (float)GetRealMemoryUsageBytes() / (float)bytesPerMB;
		
		this.reportingSegments.Add(segment);
	}

	public void MarkLoadCompleted(string id)
	{
		SegmentData segment = GetSegmentData(id);
		if ( segment == null )
		{
			return; 
		}
		
		segment.loadTime = Time.realtimeSinceStartup - segment.beginTime;
	}
	
	public void EndReporting(string id)
	{
		SegmentData segment = GetSegmentData(id);
		if ( segment == null )
		{
			// Don't end report twice
			return; 
		}
		
		PerformanceDataParams stat = new PerformanceDataParams();
		stat.id = id;
		stat.avg_fps = segment.frameCount / segment.frameTime;
		stat.min_fps = 1f / segment.maxFrameTime;
		stat.max_fps = 1f / segment.minFrameTime;
		stat.fps_spike_25 = segment.fpsSpike25Count;
		stat.fps_spike_50 = segment.fpsSpike50Count;
		stat.load_time = segment.loadTime;
		stat.start_memory = segment.startMemory;
		stat.end_memory = (float)GetRealMemoryUsageBytes() / (float)bytesPerMB;
		
		stat.memorySampleCount = segment.memSampleCount;
		
		if ( segment.memSampleCount > 0 )
		{
			stat.avg_memory = ((float)segment.memSampleBytes / (float)segment.memSampleCount) / (float)bytesPerMB;
			stat.min_memory = segment.minMemory / (float)bytesPerMB;
			stat.max_memory = segment.maxMemory / (float)bytesPerMB;
		}
		
		stat.duration = Time.realtimeSinceStartup - segment.beginTime;
		Managers.Analytics.SendPerformanceData(stat);

		reportingSegments.Remove(segment);
	}
#endregion

	protected override void OnAwake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		// initialize the memory update routine
		StartCoroutine(UpdateMemoryStat());
	}

	IEnumerator DumpStats(float interval)
	{
		while (true)
		{
			yield return new WaitForSeconds(interval);
			DumpStats();
		}
	}

	IEnumerator RecordFPS(float interval)
	{
		while (true)
		{
			yield return new WaitForSeconds(interval);
			statistics.Add(new Performance.FrameRate { ms = milliseconds / frameCount });
			milliseconds = 0;
			frameCount = 0;
		}
	}

	void OnApplicationQuit()
	{
		DumpStats();
	}

	void OnApplicationPause()
	{
		DumpStats();
	}

	void DumpStats()
	{
	}

	#region In-Game Display

	public void HookupDisplay(TextMeshProUGUI fpsValue, TextMeshProUGUI memValue)
	{
		this.fpsValue = fpsValue;
		this.memValue = memValue;
	}

	private float milliseconds;
	private int frameCount;

	// Update is called once per frame
	void Update ()
	{
		// Grab time per frame
		float frameTime = Time.deltaTime / Time.timeScale * 1000;
		if (frameTime < 100f)
		{
			frameTimes[frameTimesIndex] = frameTime;
			frameTimesIndex = (frameTimesIndex + 1) % frameTimes.Length;
		}

		milliseconds += frameTime;
		frameCount++;

		Report.FPS = FPS;
		
		// Update fps display every frame
		if ( fpsValue != null )
		{
			fpsValue.text = string.Format("{0:0.0}", Report.FPS);
		}

		if (memValue != null)
		{
			memValue.text = string.Format("{0:0.0}", Report.Memory);
		}
		
		UpdateReportingData();
	}

	// initialize memory stat updates
	IEnumerator UpdateMemoryStat()
	{
	    YieldInstruction waitInterval = new WaitForSeconds(Managers.App.GetConfigFloat("memory_report_frequency", 10f));
	    
	    while (true)
	    {
			Report.Memory = (float)GetRealMemoryUsageBytes() / (float)bytesPerMB;
			yield return waitInterval;
	    }
	}

	#endregion

	#region Public API

	public void RecordEvent(string name)
	{
		statistics.Add(new Performance.Event { name = name });
	}

	public void RecordObjectCount(int count)
	{
		statistics.Add(new Performance.ObjectCount { n = count });
	}

	#endregion

	#region XML Preprocessing
	void PreprocessXML(string filename)
	{
	}

	#endregion
}
