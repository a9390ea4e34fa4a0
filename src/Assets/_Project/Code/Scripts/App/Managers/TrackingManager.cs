/*
 * Wraps an analytics component behind a singleton. Initialize writes the tracking code, product
 * name, bundle identifier, build version and log level onto the prefab, clones it under this
 * object, keeps the clone across scene loads and starts a session. Each instance method forwards
 * to that clone and does nothing while it is null, so calls made before Initialize are dropped.
 * Each static method reaches the instance through Singleton and returns early once
 * applicationIsQuitting is set.
 */
using UnityEngine;
using System.Collections;
using System;
using Assets;

using Assets.QuareLio;

namespace Assets._Project.Code.Scripts.App.Managers
{
	public class TrackingManager : Singleton<TrackingManager>, IManager
	{
		/// <summary>
		/// Mirrors the plugin's levels one to one so the inspector can pick one; convertLogLevel
		/// does the mapping.
		/// </summary>
		public enum DebugMode
		{
			ERROR = 0,
			WARNING = 1,
			INFO = 2,
			VERBOSE = 3
		}

		public GoogleAnalyticsV4 gaPrefab;
		public string trackingCode;

		public TrackingManager.DebugMode logLevel = TrackingManager.DebugMode.WARNING;

	    // private 
	    private GoogleAnalyticsV4 _ga;

		public IEnumerator Initialize()
		{
			// These values are written to the prefab before Instantiate, so the clone starts with
			// them already set. All three platforms get the same code.
			gaPrefab.androidTrackingCode = trackingCode;
			gaPrefab.IOSTrackingCode = trackingCode;
			gaPrefab.otherTrackingCode = trackingCode;

			gaPrefab.productName = Application.productName;
			gaPrefab.bundleIdentifier = Application.bundleIdentifier;
			gaPrefab.bundleVersion = EnvironmentManager.BuildVersion();

			gaPrefab.logLevel = convertLogLevel(this.logLevel);

			// Only the clone is stored in _ga; every forwarding method below reads this field.
			_ga = UnityEngine.Object.Instantiate(gaPrefab);

			_ga.transform.parent = this.gameObject.transform;

			// Keeps the analytics object alive across scene changes, together with its parent link
			// to this manager.
			UnityEngine.Object.DontDestroyOnLoad(_ga.gameObject);

			// A session is opened as soon as the clone exists, without waiting for a caller.
			startSession();

			// Yields one frame so Initialize fits the coroutine shape that the IManager startup
			// sequence uses.
			yield return null;
		}

		// FUNCTIONS

		// SESSIONS

		public void startSession()
		{
			// This null guard, repeated in each method below, makes calls before Initialize silent
			// no-ops rather than errors.
			if (this._ga != null) _ga.StartSession();
		}

		public void stopSession()
		{
			if (this._ga != null) _ga.StopSession();
		}

		// SCREENS

		public void logScreen(string title)
		{
			if (this._ga != null) _ga.LogScreen(title);
		}

		// EVENTS

		public void logEvent(string category, string action, string label, long value = 0)
		{
			if (this._ga != null) _ga.LogEvent(category, action, label, value);
		}

		// EXCEPTIONS

		public void logException(string description, bool isFatal = false)
		{
			if (this._ga != null) _ga.LogException(description, isFatal);
		}
		
		// TIMING

		public void logTiming(string category, long interval, string name, string label)
		{
			if (this._ga != null) _ga.LogTiming(category, interval, name, label);
		}
		
		// SOCIAL

		public void logSocial(string network, string action, string target)
		{
			if (this._ga != null) _ga.LogSocial(network, action, target);
		}
		
		// ITEMS

		public void logItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode = null)
		{
			// currencyCode defaults to null and is passed through unchanged.
			if (this._ga != null) _ga.LogItem(transID, name, sku, category, price, quantity, currencyCode);
		}

		// UTILS

		private GoogleAnalyticsV4.DebugMode convertLogLevel(TrackingManager.DebugMode level)
		{
			switch (level)
			{
				case TrackingManager.DebugMode.INFO: 		return GoogleAnalyticsV4.DebugMode.INFO;				// info
				case TrackingManager.DebugMode.ERROR: 		return GoogleAnalyticsV4.DebugMode.ERROR;				// error
				case TrackingManager.DebugMode.WARNING: 	return GoogleAnalyticsV4.DebugMode.WARNING;				// warn
				case TrackingManager.DebugMode.VERBOSE: 	return GoogleAnalyticsV4.DebugMode.VERBOSE;				// verbose

				// Any value outside the four named levels falls back to the most detailed level.
				default: 									return GoogleAnalyticsV4.DebugMode.VERBOSE;				// verbose
			}
		}

		// EXTERNAL INTERFACE

		/* SESSIONS */

		public static void StartSession()
		{
			// During shutdown the singleton is not touched at all; every static wrapper below
			// follows the same early return.
			if (Assets.QuareLio.Singleton<TrackingManager>.applicationIsQuitting) return;
			
			Singleton<TrackingManager>.Instance.startSession();
		}
		
		public static void StopSession()
		{
			if (Assets.QuareLio.Singleton<TrackingManager>.applicationIsQuitting) return;
			
			Singleton<TrackingManager>.Instance.stopSession();
		}

		/* SCREENS */

		public static void LogScreen(string title)
		{
			if (Assets.QuareLio.Singleton<TrackingManager>.applicationIsQuitting) return;
			
			Singleton<TrackingManager>.Instance.logScreen(title);
		}

		/* EVENTS */
	    
	    public static void LogEvent(string category, string action, string label, long value = 0)
		{
			if (Assets.QuareLio.Singleton<TrackingManager>.applicationIsQuitting) return;
			
			Singleton<TrackingManager>.Instance.logEvent(category, action, label, value);
		}
	    
	    /* EXCEPTIONS */
	    
	    public static void LogException(string description, bool isFatal = false)
		{
			if (Assets.QuareLio.Singleton<TrackingManager>.applicationIsQuitting) return;
			
			Singleton<TrackingManager>.Instance.logException(description, isFatal);
		}

		/* TIMINGS */

		public static void LogTiming(string category, long interval, string name, string label)
		{
			if (Assets.QuareLio.Singleton<TrackingManager>.applicationIsQuitting) return;
			
			Singleton<TrackingManager>.Instance.logTiming(category, interval, name, label);
		}

		/* SOCIAL */

		public static void LogSocial(string network, string action, string target)
		{
			if (Assets.QuareLio.Singleton<TrackingManager>.applicationIsQuitting) return;
			
			Singleton<TrackingManager>.Instance.logSocial(network, action, target);
		}

		/* ITEMS */

		public static void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode = null)
		{
			if (Assets.QuareLio.Singleton<TrackingManager>.applicationIsQuitting) return;
			
			Singleton<TrackingManager>.Instance.logItem(transID, name, sku, category, price, quantity, currencyCode);
		}
	}
}
