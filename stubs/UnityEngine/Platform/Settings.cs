// Stand-in for UnityEngine.QualitySettings, LightmapSettings, LightmapData,
// StaticBatchingUtility, Profiler and AndroidJNI: settings are kept as set; nothing is drawn, so
// there is nothing to batch; the profiler reports the runtime's memory; there is no Java VM.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}

	public sealed class LightmapData
	{
	}

	public static class StaticBatchingUtility
	{
		/// <summary>Joins the meshes under staticBatchRoot for drawing; nothing is drawn.</summary>
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
		}
	}

	public static class Profiler
	{
		public static bool enabled { get; set; }

		/// <summary>Bytes of the managed heap.</summary>
		public static uint GetMonoHeapSize()
		{
			return Clamp(Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false)));
		}

		/// <summary>Bytes in use on the managed heap.</summary>
		public static uint GetMonoUsedSize()
		{
			return Clamp(GC.GetTotalMemory(false));
		}

		/// <summary>Bytes the process has in memory.</summary>
		public static uint GetTotalAllocatedMemory()
		{
			return Clamp(Environment.WorkingSet);
		}

		/// <summary>Bytes the process has reserved for itself.</summary>
		public static uint GetTotalReservedMemory()
		{
			using (Process process = Process.GetCurrentProcess())
			{
				return Clamp(process.PrivateMemorySize64);
			}
		}

		static uint Clamp(long bytes)
		{
			return (uint)Math.Min(bytes, uint.MaxValue);
		}
	}

	public static class AndroidJNI
	{
		/// <summary>Attaches the thread to the Java VM; there is none, so it reports JNI_ERR (-1).</summary>
		public static int AttachCurrentThread()
		{
			return -1;
		}
	}
}
