/*
 * Queues path requests and runs them one at a time in a coroutine on MonoBehaviourUtility, using
 * an AsyncAStar over a fixed 84 by 84 NavGridStorage, and reports each finished search through the
 * caller's callback. Create must be called before SchedulePathFinding. It builds the hidden
 * scheduler object plus the storage, search and path cache that every job shares. Request records
 * are pooled, and a job id lets a still-queued request be cancelled. All state is static, and one
 * flag keeps a second processing coroutine from being started here.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using JALVEDOR.AI;
using JALVEDOR.Util;

namespace JALVEDOR.CCMafia.AI
{
	public class PathFinderScheduler : MonoBehaviour
	{
		/// <summary>
		/// Pooled request record; CancelJob clears isValid, and the flag is checked before a job
		/// runs and before its callback.
		/// </summary>
		private class SchedulingInfo
		{
			public Point2D startPoint;
			public Point2D endPoint;
			public NavGridEnvironment environment;
			public Action<ScheduledPathFindingResult> resultCallback;
			public string debugInfo;
			public int jobId;
			public bool isValid;
		}

		/// <summary>
		/// Value passed to the callback; its Path refers to the scheduler's shared cache list.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		public struct ScheduledPathFindingResult
		{
			/// <summary>
			/// Calling this() zero-initialises the struct so the auto-property setters can be used
			/// in the constructor.
			/// </summary>
			public ScheduledPathFindingResult(Point2D pStart, Point2D pEnd, AStar<Point2D>.SearchResult pResult, AStarList<Point2D> pPath, int pJobId)
				: this()
			{
				this.StartPoint = pStart;
				this.EndPoint = pEnd;
				this.Result = pResult;
				this.Path = pPath;
				this.JobId = pJobId;
			}

			public Point2D StartPoint { get; private set; }
			public Point2D EndPoint { get; private set; }
			public AStar<Point2D>.SearchResult Result { get; private set; }
			public AStarList<Point2D> Path { get; private set; }
			public int JobId { get; private set; }
		}

		private const int POOL_PRELOADING_COUNT = 16;
		private const int MAX_NODES_EXPLORED_PER_SEARCH = 2048;
		private const int MAX_NODES_EXPLORED_PER_FRAME = 256;

		/// <summary>
		/// Pending jobs in arrival order; cancelled entries stay here until GetNextJob discards
		/// them.
		/// </summary>
		private static Queue<SchedulingInfo> schedulingQueue = new Queue<SchedulingInfo>();
		/// <summary>
		/// Recycled SchedulingInfo objects, refilled sixteen at a time when empty.
		/// </summary>
		private static Queue<SchedulingInfo> schedulingInfoPool = new Queue<SchedulingInfo>();

		private static PathFinderScheduler schedulerMonoBehaviour = null;
		/// <summary>
		/// Set while a processing coroutine is running, so a request that arrives mid-run only
		/// joins the queue.
		/// </summary>
		private static bool isProcessingQueue;

		private static AsyncAStar<Point2D> asyncAstar;
		private static AStarList<Point2D> pathCache;
		private static NavGridStorage aStarStorage;

		/// <summary>
		/// Next job id; ids start at 0 and go up by one per request.
		/// </summary>
		private static int scheduledJobCount;

		#region Singleton

		public static void Create()
		{
			if (schedulerMonoBehaviour == null)
			{
				GameObject go = new GameObject("_PathFinderScheduler");

				GameObject.DontDestroyOnLoad(go);

				schedulerMonoBehaviour = (PathFinderScheduler)go.AddComponent(typeof(PathFinderScheduler));

				// The grid size is fixed here, so searches must stay within tiles 0 to 83 on both
				// axes.
				aStarStorage = new NavGridStorage(new Point2D(84, 84));
				asyncAstar = new AsyncAStar<Point2D>(aStarStorage, 8, MAX_NODES_EXPLORED_PER_FRAME);

				pathCache = new AStarList<Point2D>();
				pathCache.Reserve(512);

				isProcessingQueue = false;
				scheduledJobCount = 0;
			}
		}

		private static void PreloadPool()
		{
			for (int i = 0; i < POOL_PRELOADING_COUNT; i++)
			{
				schedulingInfoPool.Enqueue(new SchedulingInfo());
			}
		}

		/// <summary>
		/// Never returns null: an empty pool is first refilled with POOL_PRELOADING_COUNT new
		/// records.
		/// </summary>
		private static SchedulingInfo GetSchedulingInfo()
		{
			if (schedulingInfoPool.Count <= 0)
			{
				PreloadPool();
			}

			return schedulingInfoPool.Dequeue();
		}

		private static void ReturnSchedulingInfo(SchedulingInfo pSchedulingInfo)
		{
			schedulingInfoPool.Enqueue(pSchedulingInfo);
		}

		#endregion

		#region Scheduling

		/// <summary>
		/// Returns the id to pass to CancelJob.
		/// </summary>
		public static int SchedulePathFinding(Point2D pStart, Point2D pGoal, NavGridEnvironment pEnvironment, Action<ScheduledPathFindingResult> pResultCallback)
		{
			// Prepare:
			SchedulingInfo schedulingInfo = GetSchedulingInfo();
			schedulingInfo.startPoint = pStart;
			schedulingInfo.endPoint = pGoal;
			schedulingInfo.environment = pEnvironment;
			schedulingInfo.resultCallback = pResultCallback;
			schedulingInfo.jobId = scheduledJobCount;
			schedulingInfo.isValid = true;
			schedulingInfo.debugInfo = null;

			scheduledJobCount++;

			// Add to queue
			schedulingQueue.Enqueue(schedulingInfo);

			ProcessQueue();

			// Give back the id
			return schedulingInfo.jobId;
		}

		/// <summary>
		/// Only jobs still in the queue are searched; an unknown id changes nothing, and a marked
		/// job is discarded later rather than removed now.
		/// </summary>
		public static void CancelJob(int pJobId)
		{
			// NOTE: this may be not so fast, let's see how it perform having 34 jobs queued in a second...
			foreach (SchedulingInfo schedulingInfo in schedulingQueue)
			{
				if (schedulingInfo.jobId == pJobId)
				{
					schedulingInfo.isValid = false;
					break;
				}
			}
		}

		private static void ProcessQueue()
		{
			if (!isProcessingQueue)
			{
				isProcessingQueue = true;
				// The coroutine runs on MonoBehaviourUtility's instance, not on the scheduler's
				// own object.
				MonoBehaviourUtility.Instance.StartCoroutine(schedulerMonoBehaviour.PerformQueueProcessing());
			}
		}

		/// <summary>
		/// Returns null when the queue holds no valid job; each cancelled record dequeued on the
		/// way goes back to the pool.
		/// </summary>
		private static SchedulingInfo GetNextJob()
		{
			// Extract the next valid job (continue crunching if some job is invalid)
			SchedulingInfo schedulingInfo = null;

			while (schedulingQueue.Count > 0)
			{
				schedulingInfo = schedulingQueue.Dequeue();

				if (!schedulingInfo.isValid)
				{
					ReturnSchedulingInfo(schedulingInfo);
					schedulingInfo = null;
					continue;	// Extract another
				}

				// Yay, valid job!
				break;
			}

			return schedulingInfo;
		}

		private IEnumerator PerformQueueProcessing()
		{
			int expandedNodeCount = 0;
			SchedulingInfo schedulingInfo = GetNextJob();

			while (schedulingInfo != null)
			{
				// Once more than MAX_NODES_EXPLORED_PER_FRAME nodes have been expanded since the
				// last pause, one frame is yielded and the count restarts.
				if (expandedNodeCount > MAX_NODES_EXPLORED_PER_FRAME)
				{
					expandedNodeCount = 0;
					yield return null;
				}

				// Perform
				yield return MonoBehaviourUtility.Instance.StartCoroutine(asyncAstar.SearchPath(schedulingInfo.startPoint, schedulingInfo.endPoint, schedulingInfo.environment, MAX_NODES_EXPLORED_PER_FRAME, MAX_NODES_EXPLORED_PER_SEARCH));
				while (asyncAstar.IsProcessing)
				{
					// Keep values alive (nothing to do here)
					if (schedulingInfo.isValid)
					{
						yield return null;
					}
					else
					{
						// Terminate
						MonoBehaviourUtility.Instance.StopCoroutine(asyncAstar.SearchPath(schedulingInfo.startPoint, schedulingInfo.endPoint, schedulingInfo.environment, MAX_NODES_EXPLORED_PER_FRAME, MAX_NODES_EXPLORED_PER_SEARCH));
					}
				}

				// Adds the nodes expanded in the search's last frame to the frame budget.
				expandedNodeCount += asyncAstar.NodesExpandedInLastFrameSearch;

				// The callback runs before the record goes back to the pool, so the record is
				// still intact while it is read.
				PrepareSchedulingCallback(schedulingInfo);

				ReturnSchedulingInfo(schedulingInfo);
				schedulingInfo = GetNextJob();
			}

			// Clearing the flag lets the next SchedulePathFinding start a fresh coroutine.
			isProcessingQueue = false;
		}

		private void PrepareSchedulingCallback(SchedulingInfo pSchedulingInfo)
		{
			// Just perform a really last sanity check
			if (pSchedulingInfo.isValid)
			{
				// The Path in the result is this shared list, which the next finished job clears
				// and refills, so a callback that needs the path later must copy it.
				pathCache.Clear();
				asyncAstar.GetPath(pathCache);

				AStarList<Point2D> path = pathCache;
				AStar<Point2D>.SearchResult result = asyncAstar.LastSearchResult;

				ScheduledPathFindingResult finalResult = new ScheduledPathFindingResult(pSchedulingInfo.startPoint, pSchedulingInfo.endPoint
				                                                                        , result, path, pSchedulingInfo.jobId);
				pSchedulingInfo.resultCallback.Invoke(finalResult);
			}
		}

		#endregion
	}
}
