/*
 * Provides a global publish/subscribe hub keyed by event-name strings, holding plain and
 * object-payload handlers for each name. Every public entry point initialises lazily: the first
 * call builds the registry, subscribes to scene changes and makes sure a persistent
 * "EventsRuntime" object with an EventsComponent exists. Listen, Forget and the ForgetAll variants
 * edit the per-name lists, and Send calls a snapshot of the list for the name. The ForgetAll
 * methods remove only handlers flagged autoCleanup, while the force variants drop every handler.
 */
using UnityEngine;
using System.Collections.Generic;
using com.draritec.lib.runtime;

namespace com.draritec.lib { 
	public static class Events {
		/// <summary>
		/// One subscription; the public Listen overloads set only one of action and payloadAction.
		/// </summary>
		private class EventAction {
			public System.Action action;
			public System.Action<object> payloadAction;
			/// <summary>
			/// Marks handlers that the ForgetAll methods may remove; others stay until forgotten
			/// individually or forced out.
			/// </summary>
			public bool autoCleanup;

			public EventAction (System.Action action, System.Action<object> payloadAction, bool autoCleanup) {
				this.action = action;
				this.payloadAction = payloadAction;
				this.autoCleanup = autoCleanup;
			}
		}

		public const string EVENT_SCENE_CHANGED = "events_scene_changed";

		public const string EVENT_UPDATE = "events_update";
		public const string EVENT_FIXED_UPDATE = "events_fixed_update";
		public const string EVENT_LATE_UPDATE = "events_late_update";
		public const string EVENT_END_OF_FRAME = "events_end_of_frame";


		public const string EVENT_RESIZE_FIRST = "resize_first";
		public const string EVENT_RESIZE = "resize";
		public const string EVENT_RESIZE_LATE = "resize_late";

		public const string EVENT_RESIZE_NEXT_FRAME = "resize_next_frame";

		public const string EVENT_APP_PAUSE = "events_application_pause";
		public const string EVENT_APP_RESUME = "events_application_resume";
		public const string EVENT_APP_FOCUS = "events_application_focus";
		public const string EVENT_APP_DEFOCUS = "events_application_defocus";
		public const string EVENT_APP_QUIT = "events_application_quit";

		public const string EVENT_UI_BACK = "events_ui_back";
		public const string EVENT_UI_DOUBLE_BACK = "events_ui_double_back";
		public const string EVENT_UI_SETTINGS = "events_ui_settings";

		private static bool initialised = false;
		private static Dictionary<string, List<EventAction>> actions;
		private static GameObject runtime;
		private static EventsComponent component;

		#region Runtime 

		/// <summary>
		/// initialised is set before listening so the Listen call below does not re-enter Init.
		/// component.Init runs last because component is only assigned inside EventsOnSceneChanged.
		/// </summary>
		private static void Init() {
			actions = new Dictionary<string, List<EventAction>>();
			initialised = true;
			Events.Listen (EVENT_SCENE_CHANGED, EventsOnSceneChanged, false);
			EventsOnSceneChanged ();
			component.Init ();
		}

		/// <summary>
		/// Reuses an existing EventsRuntime object or creates one, and keeps it across scene loads
		/// so the component survives scene changes. A resize event is forced on every scene change.
		/// </summary>
		private static void EventsOnSceneChanged () {
			if (!initialised) Init ();

			runtime = GameObjects.FindAnywhere ("EventsRuntime", true);
			if (runtime == null) runtime = new GameObject ("EventsRuntime");

			component = runtime.GetComponent<EventsComponent> ();
			if (component == null) component = runtime.AddComponent<EventsComponent> ();

			component.ForceResizeEvent ();

			GameObject.DontDestroyOnLoad (runtime);
		}
		#endregion
		#region Event Management

		public static void Listen (string eventType, System.Action handler, bool autoCleanup) {
			Listen (eventType, handler, null, autoCleanup);
		}

		public static void Listen (string eventType, System.Action<object> handler, bool autoCleanup) {
			Listen (eventType, null, handler, autoCleanup);
		}

		/// <summary>
		/// Calling Forget first means that subscribing the same handler twice leaves one entry,
		/// moved to the end with the newer autoCleanup flag. Delegates are equal when target and
		/// method match, so a fresh method-group delegate matches an earlier one.
		/// </summary>
		private static void Listen (string eventType, System.Action handler, System.Action<object> payloadHandler, bool autoCleanup) {
			if (!initialised) Init ();

			if (!actions.ContainsKey (eventType)) actions.Add (eventType, new List<EventAction> ());
			var typeActions = actions[eventType];

			//De-dupe
			Forget(eventType, handler, payloadHandler);

			typeActions.Add (new EventAction(handler,payloadHandler, autoCleanup));
		}

		public static void Forget (string eventType, System.Action handler) {
			Forget(eventType, handler, null);
		}

		public static void Forget (string eventType, System.Action<object> handler) {
			Forget (eventType, null, handler);
		}


		/// <summary>
		/// Removes each entry whose delegate equals the given one; the index steps back after a
		/// removal so the entry that slides into place is still checked.
		/// </summary>
		private static void Forget (string eventType, System.Action handler, System.Action<object> payloadHandler) {
			if (!initialised) Init ();

			if (!actions.ContainsKey (eventType)) return;
			var typeActions = actions[eventType];

			for (int i = 0; i < typeActions.Count; i++) {
				if (handler != null && typeActions[i].action == handler) {
					typeActions.RemoveAt(i--);
				}
				if (payloadHandler != null && typeActions[i].payloadAction == payloadHandler) {
					typeActions.RemoveAt(i--);
				}
			}
		}

		/// <summary>
		/// Only autoCleanup entries are removed; handlers registered with autoCleanup false stay.
		/// </summary>
		public static void ForgetAll (string eventType) {
			if (!initialised) Init ();

			if (!actions.ContainsKey (eventType)) return;
			var typeActions = actions[eventType];

			for (int i = 0; i < typeActions.Count; i++) {
				if (!typeActions[i].autoCleanup) continue;

				typeActions.RemoveAt(i);
				i--;
			}

		}

		public static void ForgetAll () {
			if (!initialised) Init ();

			foreach (var t in actions.Keys) ForgetAll (t);
		}

		/// <summary>
		/// Drops every handler for the name, whatever its autoCleanup flag.
		/// </summary>
		public static void ForceForgetAll (string eventType) {
			if (!initialised) Init ();

			if (!actions.ContainsKey (eventType)) return;
			actions[eventType] = new List<EventAction> ();
		}

		/// <summary>
		/// Init builds a new empty registry, discarding all handlers, then re-subscribes the scene
		/// change handler and repeats the runtime setup.
		/// </summary>
		public static void ForceForgetAll () {
			Init();
		}

		#endregion
		#region Event Sending

		public static void Send (string eventType) {
			Send(eventType, null);
		}

		/// <summary>
		/// Iterates a copy of the list, so handlers may Listen or Forget during dispatch (as Images
		/// does when a download finishes) without disturbing the loop. A handler removed
		/// mid-dispatch still runs in this pass. Plain handlers ignore the payload, which is null
		/// when sent through Send(eventType).
		/// </summary>
		public static void Send (string eventType, object payload) {
			if (!initialised) Init ();

			if (!actions.ContainsKey (eventType)) return;

			var typeActions = new List<EventAction> (actions[eventType]);
			foreach (var action in typeActions) {
				if (action.action != null) action.action();
				if (action.payloadAction != null) action.payloadAction(payload);
			}

		}

		#endregion

		#region Debug 

		public static void Report() {
			Report(false);
		}

		/// <summary>
		/// Logs the total listener count, then one line per event name that has handlers; verbose
		/// adds each handler's target and method name.
		/// </summary>
		public static void Report(bool verbose) {
			if (!initialised) Init ();

			int total = 0;
			foreach (var t in actions.Keys) {
				if (actions[t] == null) continue;
				total += actions[t].Count;
			}

			DevPanel.Log (total + " active listeners:");
			foreach (var t in actions.Keys) {
				var typeActions = actions[t];
				if (typeActions == null) continue;
				if (typeActions.Count == 0) continue;
				DevPanel.Log ("  " + typeActions.Count + "x " + t);
				if (!verbose) continue;
				foreach (var action in typeActions) {
					string debug = "      ";
					if (action.action != null) {
						if (action.action.Target != null) debug += "(" + action.action.Target.ToString () + ").";
						else debug += "(static/anonymous).";

						if (action.action.Method != null) debug += action.action.Method.Name + "() ";

						if (action.autoCleanup) debug += " [autoCleanup]";
						DevPanel.Log (debug);
					}
					if (action.payloadAction != null) {
						if (action.payloadAction.Target != null) debug += "(" + action.payloadAction.Target.ToString () + ").";
						else debug += "(static/anonymous).";

						if (action.payloadAction.Method != null) debug += action.payloadAction.Method.Name + "(object) ";

						if (action.autoCleanup) debug += " [autoCleanup]";
						DevPanel.Log (debug);
					}

				}
			}
		}
		#endregion
	}
}
