/*
 * Runs callbacks and named events after a delay measured in game time, real time or update frames,
 * driven by the update event from Events. Every public Invoke and SendEvent overload wraps its
 * target in a DelayedCallback and hands it to Schedule, which on first use creates the shared
 * static list and subscribes to the update and scene-change events. Each update advances a frame
 * counter, samples the Unity clocks, and moves due entries out of the list before running them.
 * Forget overloads remove entries by matching delegate or event name. PauseAll and ResumeAll
 * freeze and later rebase the remaining delay of each queued entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.draritec.lib
{
	public static class Delays
	{
		/// <summary>
		/// One queued entry. The public methods set a single action or eventType, but the update
		/// loop fires every non-null action it finds, so an entry with several set would run all of
		/// them.
		/// </summary>
		private class DelayedCallback
		{
			public System.Action actionVoid;
			public System.Action<object, object> actionObjects;
			public System.Action<bool> actionBool;
			public System.Action<int> actionInt;
			public System.Action<float> actionFloat;
			public System.Action<string> actionString;
			public object paramObject1;
			public object paramObject2;
			public bool paramBool;
			public int paramInt;
			public float paramFloat;
			public string paramString = string.Empty;
			public string eventType = string.Empty;
			/// <summary>
			/// MaxValue means "not set": an unset deadline never passes the &gt;= tests in
			/// DelaysOnUpdate. ResumeAll relies on the "&lt; MaxValue" check to tell which deadline
			/// Schedule chose.
			/// </summary>
			public int onFrame = int.MaxValue;
			public float afterTime = float.MaxValue;
			public float afterRealTime = float.MaxValue;
			public bool useRealTime;
			public bool cancelOnSceneChange = true;
			public bool paused;
			/// <summary>
			/// These remaining amounts only hold meaning while paused is true. They are written by
			/// PauseAll and read by ResumeAll.
			/// </summary>
			public int framesRemaining = int.MinValue;
			public float timeRemaining = float.MinValue;
			public float realTimeRemaining = float.MinValue;
		}

		/// <summary>
		/// Stays null until Init runs. Each public entry point calls Init first, so the private
		/// handlers always see a list.
		/// </summary>
		private static List<DelayedCallback> callbacks = null;
		/// <summary>
		/// Counts updates received since Init, starting at 0. It is not Unity's own frame count.
		/// </summary>
		private static int frame;
		/// <summary>
		/// Cached at Init and at each update. Schedule measures delays from these cached samples
		/// rather than from the live clock.
		/// </summary>
		private static float time;
		private static float realTime;
		private static bool initialised;

		private static void Init()
		{
			// The flag is set before subscribing, so re-entrant calls during setup do not
			// initialise twice.
			initialised = true;
			callbacks = new List<DelayedCallback>();

			time = Time.time;
			realTime = Time.realtimeSinceStartup;
			frame = 0;
			Events.Listen(Events.EVENT_UPDATE, DelaysOnUpdate, false);
			Events.Listen(Events.EVENT_SCENE_CHANGED, DelaysOnSceneChanged, false);
		}
		
		private static void DelaysOnSceneChanged()
		{
			// After RemoveAt the later entries shift down one. Decrementing i keeps the next entry
			// from being skipped.
			for (int i = 0; i < callbacks.Count; i++)
			{
				if (callbacks[i].cancelOnSceneChange)
				{
					callbacks.RemoveAt(i);
					i--;
				}
			}
		}

		private static void DelaysOnUpdate()
		{
			// The counter is incremented before the deadline checks. A frame delay of 0 scheduled
			// at frame 4 gives onFrame 4, and it fires on the next update when frame becomes 5, so
			// no entry runs before the next update.
			frame++;
			time = Time.time;
			realTime = Time.realtimeSinceStartup;
			
			// Due entries are collected first and run only after the scan. A callback that
			// schedules or forgets entries therefore changes the list without disturbing the index
			// loop. Entries added by a running callback wait for a later update. Forget cannot
			// stop an entry already moved here.
			List<DelayedCallback> executedCallbacks = new List<DelayedCallback>();
			
			for (int i = 0; i < callbacks.Count; i++)
			{
				DelayedCallback callback = callbacks[i];
				
				if (callback.paused)
				{
					continue;
				}
				
				// Only the deadline chosen by Schedule is below MaxValue. Example: scheduled at
				// time 10.0 with delay 2.5, afterTime is 12.5, so the entry fires on the first
				// update where Time.time is at least 12.5.
				if (realTime >= callback.afterRealTime ||
				    time >= callback.afterTime ||
				    frame >= callback.onFrame)
				{
					executedCallbacks.Add(callback);
					callbacks.RemoveAt(i);
					i--;
				}
			}

			// Due entries run in the order they were scheduled, because the scan keeps list order.
			foreach (DelayedCallback callback in executedCallbacks)
			{
				if (callback.actionVoid != null)
				{
					callback.actionVoid();
				}
				if (callback.actionObjects != null)
				{
					callback.actionObjects(callback.paramObject1, callback.paramObject2);
				}
				if (callback.actionBool != null)
				{
					callback.actionBool(callback.paramBool);
				}
				if (callback.actionInt != null)
				{
					callback.actionInt(callback.paramInt);
				}
				if (callback.actionFloat != null)
				{
					callback.actionFloat(callback.paramFloat);
				}
				if(callback.actionString != null)
				{
					callback.actionString(callback.paramString);
				}
				// Entries created by SendEvent have no delegate. Only this branch acts for them,
				// and an empty or null name sends nothing.
				if(!string.IsNullOrEmpty(callback.eventType))
				{
					Events.Send(callback.eventType);
				}
			}
		}

		/// <summary>
		/// The shorter overloads fill in the defaults: game time rather than frames, cancel on
		/// scene change, and no real time.
		/// </summary>
		public static void Invoke(System.Action callback, float delay)
		{
			Invoke(callback, delay, false);
		}
		
		public static void Invoke(System.Action callback, float delay, bool useFrames)
		{
			Invoke(callback, delay, useFrames, true);
		}
		
		public static void Invoke(System.Action callback, float delay, bool useFrames, bool cancelOnSceneChange)
		{
			Invoke(callback, delay, useFrames, cancelOnSceneChange, false);
		}
		
		/// <summary>
		/// When useFrames is true, Schedule ignores useRealTime.
		/// </summary>
		public static void Invoke(System.Action callback, float delay, bool useFrames, bool cancelOnSceneChange, bool useRealTime)
		{
			Schedule(
				new DelayedCallback
				{
					actionVoid = callback
				},
			delay, useFrames, cancelOnSceneChange, useRealTime);
		}
		
		public static void Invoke(System.Action<object, object> callback, object param1, object param2, float delay)
		{
			Invoke(callback, param1, param2, delay, false);
		}
		
		public static void Invoke(System.Action<object, object> callback, object param1, object param2, float delay, bool useFrames)
		{
			Invoke(callback, param1, param2, delay, useFrames, true);
		}
		
		public static void Invoke(System.Action<object, object> callback, object param1, object param2, float delay, bool useFrames, bool cancelOnSceneChange)
		{
			Invoke(callback, param1, param2, delay, useFrames, cancelOnSceneChange, false);
		}
		
		public static void Invoke(System.Action<object, object> callback, object param1, object param2, float delay, bool useFrames, bool cancelOnSceneChange, bool useRealTime)
		{
			Schedule(
				new DelayedCallback
				{
					actionObjects = callback,
					paramObject1 = param1,
					paramObject2 = param2
				},
			delay, useFrames, cancelOnSceneChange, useRealTime);
		}
		
		public static void Invoke(System.Action<bool> callback, bool paramBool, float delay)
		{
			Invoke(callback, paramBool, delay, false);
		}
		
		public static void Invoke(System.Action<bool> callback, bool paramBool, float delay, bool useFrames)
		{
			Invoke(callback, paramBool, delay, useFrames, true);
		}
		
		public static void Invoke(System.Action<bool> callback, bool paramBool, float delay, bool useFrames, bool cancelOnSceneChange)
		{
			Invoke(callback, paramBool, delay, useFrames, cancelOnSceneChange, false);
		}
		
		public static void Invoke(System.Action<bool> callback, bool paramBool, float delay, bool useFrames, bool cancelOnSceneChange, bool useRealTime)
		{
			Schedule(
				new DelayedCallback
				{
					actionBool = callback,
					paramBool = paramBool
				},
			delay, useFrames, cancelOnSceneChange, useRealTime);
		}
		
		public static void Invoke(System.Action<int> callback, int paramInt, float delay)
		{
			Invoke(callback, paramInt, delay, false);
		}
		
		public static void Invoke(System.Action<int> callback, int paramInt, float delay, bool useFrames)
		{
			Invoke(callback, paramInt, delay, useFrames, true);
		}
		
		public static void Invoke(System.Action<int> callback, int paramInt, float delay, bool useFrames, bool cancelOnSceneChange)
		{
			Invoke(callback, paramInt, delay, useFrames, cancelOnSceneChange, false);
		}
		
		public static void Invoke(System.Action<int> callback, int paramInt, float delay, bool useFrames, bool cancelOnSceneChange, bool useRealTime)
		{
			Schedule(
				new DelayedCallback
				{
					actionInt = callback,
					paramInt = paramInt
				},
			delay, useFrames, cancelOnSceneChange, useRealTime);
		}
		
		public static void Invoke(System.Action<float> callback, float paramFloat, float delay)
		{
			Invoke(callback, paramFloat, delay, false);
		}
		
		public static void Invoke(System.Action<float> callback, float paramFloat, float delay, bool useFrames)
		{
			Invoke(callback, paramFloat, delay, useFrames, true);
		}
		
		public static void Invoke(System.Action<float> callback, float paramFloat, float delay, bool useFrames, bool cancelOnSceneChange)
		{
			Invoke(callback, paramFloat, delay, useFrames, cancelOnSceneChange, false);
		}
		
		public static void Invoke(System.Action<float> callback, float paramFloat, float delay, bool useFrames, bool cancelOnSceneChange, bool useRealTime)
		{
			Schedule(
				new DelayedCallback
				{
					actionFloat = callback,
					paramFloat = paramFloat
				},
			delay, useFrames, cancelOnSceneChange, useRealTime);
		}
		
		public static void Invoke(System.Action<string> callback, string paramString, float delay)
		{
			Invoke(callback, paramString, delay, false);
		}
		
		public static void Invoke(System.Action<string> callback, string paramString, float delay, bool useFrames)
		{
			Invoke(callback, paramString, delay, useFrames, true);
		}
		
		public static void Invoke(System.Action<string> callback, string paramString, float delay, bool useFrames, bool cancelOnSceneChange)
		{
			Invoke(callback, paramString, delay, useFrames, cancelOnSceneChange, false);
		}
		
		public static void Invoke(System.Action<string> callback, string paramString, float delay, bool useFrames, bool cancelOnSceneChange, bool useRealTime)
		{
			Schedule(
				new DelayedCallback
				{
					actionString = callback,
					paramString = paramString
				},
			delay, useFrames, cancelOnSceneChange, useRealTime);
		}
		
		public static void SendEvent(string eventType, float delay)
		{
			SendEvent(eventType, delay, false);
		}
		
		public static void SendEvent(string eventType, float delay, bool useFrames)
		{
			SendEvent(eventType, delay, useFrames, true);
		}
		
		public static void SendEvent(string eventType, float delay, bool useFrames, bool cancelOnSceneChange)
		{
			SendEvent(eventType, delay, useFrames, cancelOnSceneChange, false);
		}
		
		public static void SendEvent(string eventType, float delay, bool useFrames, bool cancelOnSceneChange, bool useRealTime)
		{
			Schedule(
				new DelayedCallback
				{
					eventType = eventType
				},
			delay, useFrames, cancelOnSceneChange, useRealTime);
		}

		/// <summary>
		/// Sets exactly one deadline from the chosen clock, with frames taking priority over real
		/// time and real time over game time. A negative delay gives a deadline already passed, so
		/// the entry fires on the next update.
		/// </summary>
		private static void Schedule(DelayedCallback delayedCallback, float delay, bool useFrames, bool cancelOnSceneChange, bool useRealTime)
		{
			if (!initialised)
			{
				Init();
			}

			if (useFrames)
			{
				// The cast truncates toward zero. A delay of 2.9 at frame 5 gives onFrame 7.
				delayedCallback.onFrame = frame + (int)delay;
			}
			else if (useRealTime)
			{
				delayedCallback.afterRealTime = realTime + delay;
			}
			else
			{
				delayedCallback.afterTime = time + delay;
			}
			delayedCallback.cancelOnSceneChange = cancelOnSceneChange;
			callbacks.Add(delayedCallback);
		}

		/// <summary>
		/// Builds a probe entry with only the delegate set. Unschedule removes every queued entry
		/// holding an equal delegate, whatever its parameter or timing.
		/// </summary>
		public static void Forget(System.Action callback)
		{
			if (!initialised)
			{
				Init();
			}
			// Delegate equality compares target and method. A lambda created anew therefore only
			// matches if it is the same delegate instance or an equal method group.
			Unschedule(
				new DelayedCallback
				{
					actionVoid = callback
				}
			);
		}

		public static void Forget(System.Action<object, object> callback)
		{
			if (!initialised)
			{
				Init();
			}
				Unschedule(
				new DelayedCallback
				{
					actionObjects = callback
				}
			);
		}

		public static void Forget(System.Action<bool> callback)
		{
			if (!initialised)
			{
				Init();
			}
				Unschedule(
				new DelayedCallback
				{
					actionBool = callback
				}
			);
		}

		public static void Forget(System.Action<int> callback)
		{
			if (!initialised)
			{
				Init();
			}
				Unschedule(
				new DelayedCallback
				{
					actionInt = callback
				}
			);
		}

		public static void Forget(System.Action<float> callback)
		{
			if (!initialised)
			{
				Init();
			}
				Unschedule(
				new DelayedCallback
				{
					actionFloat = callback
				}
			);
		}

		public static void Forget(System.Action<string> callback)
		{
			if (!initialised)
			{
				Init();
			}
			Unschedule(
			new DelayedCallback
			{
				actionString = callback
			}
			);
		}

		/// <summary>
		/// Removes every queued SendEvent entry with this exact name. An empty or null name removes
		/// nothing.
		/// </summary>
		public static void ForgetEvent(string eventType)
		{
			if (!initialised)
			{
				Init();
			}
			Unschedule(
			new DelayedCallback
			{
				eventType = eventType
			}
			);
		}

		/// <summary>
		/// Null fields in the probe are skipped, so a probe holding a null delegate matches
		/// nothing. Any single matching field is enough to remove an entry, and all matches are
		/// removed, not just the first.
		/// </summary>
		private static void Unschedule(DelayedCallback forgetCallback)
		{
			for (int i = 0; i < callbacks.Count; i++)
			{
				bool forget = false;
				if (forgetCallback.actionVoid != null &&
				    forgetCallback.actionVoid == callbacks[i].actionVoid)
				{
					forget = true;
				}
				if (forgetCallback.actionObjects != null &&
				    forgetCallback.actionObjects == callbacks[i].actionObjects)
				{
					forget = true;
				}
				if (forgetCallback.actionBool != null &&
				    forgetCallback.actionBool == callbacks[i].actionBool)
				{
					forget = true;
				}
				if (forgetCallback.actionInt != null &&
				    forgetCallback.actionInt == callbacks[i].actionInt)
				{
					forget = true;
				}
				if (forgetCallback.actionFloat != null &&
				    forgetCallback.actionFloat == callbacks[i].actionFloat)
				{
					forget = true;
				}
				if (forgetCallback.actionString != null &&
				    forgetCallback.actionString == callbacks[i].actionString)
				{
					forget = true;
				}
				if(!string.IsNullOrEmpty(forgetCallback.eventType) &&
				   forgetCallback.eventType == callbacks[i].eventType)
				{
					forget = true;
				}
				if (forget)
				{
					callbacks.RemoveAt(i);
					i--;
				}
			}
		}

		/// <summary>
		/// Already-paused entries are skipped, so a second PauseAll does not overwrite their saved
		/// remainders. Paused entries never fire, but scene changes and Forget still remove them.
		/// </summary>
		public static void PauseAll()
		{
			if (!initialised)
			{
				Init();
			}
			foreach (DelayedCallback callback in callbacks)
			{
				if (callback.paused)
				{
					continue;
				}
				// All three remainders are stored, including unset ones. For those, MaxValue minus
				// the current value is harmless because ResumeAll only rebases deadlines below
				// MaxValue.
				callback.framesRemaining = callback.onFrame - frame;
				callback.timeRemaining = callback.afterTime - time;
				callback.realTimeRemaining = callback.afterRealTime - realTime;
				callback.paused = true;
			}
		}

		/// <summary>
		/// Each paused deadline is rebased on the current cached clock. Example: afterTime 12.5
		/// paused at time 11 stores 1.5; resuming at time 20 sets afterTime to 21.5.
		/// </summary>
		public static void ResumeAll()
		{
			if (!initialised)
			{
				Init();
			}
			foreach (DelayedCallback callback in callbacks)
			{
				if (!callback.paused)
				{
					continue;
				}
				// Unset deadlines stay at MaxValue, so an entry still waits on only its original
				// clock after resuming.
				if (callback.onFrame < int.MaxValue)
				{
						callback.onFrame = frame + callback.framesRemaining;
				}
				if (callback.afterTime < float.MaxValue)
				{
					callback.afterTime = time + callback.timeRemaining;
				}
				if (callback.afterRealTime < float.MaxValue)
				{
					callback.afterRealTime = realTime + callback.realTimeRemaining;
				}
				callback.paused = false;
			}
		}
	}
}
