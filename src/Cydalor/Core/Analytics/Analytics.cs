/*
 * Fans analytics calls out to every registered provider and tracks their asynchronous
 * initialization. InitProviders hooks each provider's callbacks and calls Init. When all providers
 * have reported, the caller's success callback fires if at least one succeeded, and its failure
 * callback fires otherwise. Event and error calls optionally echo to Logger, then reach every
 * provider in registration order, even one whose Init failed.
 */
using System.Linq;
using System.Collections.Generic;

namespace Cydalor.Core.Analytics {
	public class Analytics : SingletonBehaviour<Analytics> {

        public delegate void AnalyticsInitializeFailedDelegate ();
		public delegate void AnalyticsInitializedDelegate ();
		private AnalyticsInitializedDelegate initSucceededCallback;
		private AnalyticsInitializeFailedDelegate initFailedCallback;
		
		/// <summary>
		/// mProviders.Count is the completion total, so a provider registered after InitProviders
		/// still raises the count that must be reached.
		/// </summary>
		List<AnalyticsProvider> mProviders = new List<AnalyticsProvider>();
		
		/// <summary>
		/// Turns an alternating key/value list into a dictionary. For example, ("a","1","b") gives
		/// {a=1, b=""}, where the odd trailing key gets an empty value. A repeated key makes Add
		/// throw.
		/// </summary>
		public static Dictionary<string, string> MakeParams (params string[] paramsKvpList)
		{
	    		var dictionary = new Dictionary<string, string>();
			for (var param = 0; param + 1 < paramsKvpList.Length; param+=2)
			{
				dictionary.Add(paramsKvpList[param], paramsKvpList[param+1]);
			}
	
			if (paramsKvpList.Length % 2 != 0)
			{
		    		dictionary.Add (paramsKvpList[paramsKvpList.Length-1], string.Empty);
			}
	
			return dictionary;
		}
		
		int providersSucceeded = 0;
		int providersFailed = 0;
		
		public void InitProviders (AnalyticsInitializedDelegate initSucceededDelegate, AnalyticsInitializeFailedDelegate initFailedDelegate) {
			Logger.Log("Initializing analytics providers");
			this.initSucceededCallback = initSucceededDelegate;
			this.initFailedCallback = initFailedDelegate;
			
			// With no providers, the success callback runs synchronously inside this call.
			if (mProviders.Count <= 0) {
				Logger.Log ("No Analytics providers found. Analytics will be disabled.");
				initSucceededCallback();
				return;
			}
			
			foreach (var provider in mProviders) {
				Logger.Log ("Initializing provider: " + provider.GetType());
				provider.initSucceededCallback += ProviderCompletedInit;
				provider.initFailedCallback += ProviderFailedInit;
				// A provider may call back from inside Init, so the overall callback can fire
				// during the last provider's Init.
				provider.Init();
			}
		}
		
		void ProviderCompletedInit (AnalyticsProvider provider) {
			Logger.Log("Provider initialized successfully: " + provider.GetType());
			provider.initSucceededCallback -= ProviderCompletedInit;
			provider.initFailedCallback -= ProviderFailedInit;
			providersSucceeded++;
			
			// Finishing on a success means at least one provider succeeded. For example, with two
			// providers where one fails and then one succeeds, 1 + 1 >= 2 fires success.
			if (providersSucceeded + providersFailed >= mProviders.Count && initSucceededCallback != null) {
				Logger.Log(string.Format("Finished initializing providers. {0} of {1} succeeded.", providersSucceeded, mProviders.Count));
				initSucceededCallback();
			}
		}
		
		void ProviderFailedInit (AnalyticsProvider provider) {
			Logger.Log ("Provider failed to initialize: " + provider.GetType());
			provider.initSucceededCallback -= ProviderCompletedInit;
			provider.initFailedCallback -= ProviderFailedInit;
			providersFailed++;
			
			if (providersSucceeded + providersFailed >= mProviders.Count) {
				Logger.Log(string.Format("Finished initializing providers. {0} of {1} succeeded.", providersSucceeded, mProviders.Count));
				// The result depends on earlier reports: one success and one failure still counts
				// as success, while 0 of 2 fires failure.
				if (providersSucceeded > 0) {
					if (initSucceededCallback != null) {
						initSucceededCallback();
					}
				} else {
					if (initFailedCallback != null) {
						initFailedCallback();
					}
				}
			}
		}
		
		public void RegisterProvider (AnalyticsProvider provider) {
			// Rejecting a repeat registration of the same instance means each provider gets each
			// event once.
			if (mProviders.Contains(provider)) {
				Logger.Err("Attempted to register the same provider twice: " + provider.GetType().ToString());
				return;
			}
			Logger.Log("Registered provider: " + provider.GetType().ToString());
			mProviders.Add(provider);
		}
		
		public void LogEvent (string eventName) {
			LogEvent(eventName, null);
		}
		public void LogEvent (string eventName, Dictionary<string,string> parameters) {
			if (BuildConfig.LoggingEnabled) {
				Logger.Log ("Logging Event: " + eventName + " [" + GetParametersString(parameters) + "]");
			}
			foreach (var provider in mProviders) {
				provider.LogEvent(eventName, parameters);
			}
		}
		public void StartTimedEvent (string eventName) {
			StartTimedEvent (eventName, null);
		}
		public void StartTimedEvent (string eventName, Dictionary<string,string> parameters) {
			if (BuildConfig.LoggingEnabled) {
				Logger.Log ("Starting Timed Event: " + eventName + " [" + GetParametersString(parameters) + "]");
			}
			foreach (var provider in mProviders) {
				provider.StartTimedEvent(eventName, parameters);
			}
		}
		public void EndTimedEvent (string eventName) {
			EndTimedEvent (eventName, null);
		}
		public void EndTimedEvent (string eventName, Dictionary<string,string> parameters) {
			if (BuildConfig.LoggingEnabled) {
				Logger.Log ("Ending Timed Event: " + eventName + " [" + GetParametersString(parameters) + "]");
			}
			foreach (var provider in mProviders) {
				provider.EndTimedEvent(eventName, parameters);
			}
		}
		
		public void LogError (string errorText) {
			LogError(errorText, null);
		}
		public void LogError (string errorText, System.Exception e) {
			if (BuildConfig.LoggingEnabled) {
				Logger.Log ("Logged error: " + errorText);
			}
			foreach (var provider in mProviders) {
				provider.LogError(errorText, e);
			}
		}
		
		/// <summary>
		/// Joins pairs with semicolons, so {a=1, b=2} becomes "a=1;b=2", in dictionary enumeration
		/// order.
		/// </summary>
		private string GetParametersString (Dictionary<string,string> parameters) {
			if (parameters != null) {
    				return string.Join(";", parameters.Select(x => x.Key + "=" + x.Value).ToArray());
			} else {
				return "No Parameters";
			}
		} 
		
	}
}
