using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cydalor.Core.Analytics;

/// <summary>
/// A simple logger.
/// All of your log should be though this class and not UnityEngine.Debug.
/// This allows you to change the log and implement your own handlers. 
/// </summary>
public class Logger
{
    private static List<string> filterQuery;
    private static string logData = string.Empty;
    private static readonly object logDataLock = new object();

    public static void RegisterUnhandledExceptionHandler()
    {
        Application.logMessageReceivedThreaded += HandleLog;
    }


    /// <summary>
    /// Log the specified message if logging is enabled.
    /// </summary>
    /// <param name="msg"></param>
    public static void Log(string msg) 
    {
        if(BuildConfig.LoggingEnabled) 
        {
            msg = FormatMessage(msg);

            // Support query filtering: when filters are present, only messages containing
            // one of the filter words are printed.
            // Testing against null insures there is no overhead if no filters are used at all.
            bool logMessage = false;
            if(filterQuery != null)
            {
                foreach(string filter in filterQuery)
                {
                    if(msg.Contains(filter))
                    {
                        logMessage = true;
                    }
                }
            }
            else
            {
                logMessage = true;
            }

            if(logMessage)
            {
                Debug.Log(msg);
            }
        }
    }

    /// <summary>
    /// Logs the message regardless of whether logging is enabled or not.
    /// </summary>
    /// <param name="msg"></param>
    public static void Warn(string msg)
    {
        Debug.LogWarning(FormatMessage(msg));
    }

	/// <summary>
    /// Logs the message regardless of whether logging is enabled or not.
	/// </summary>
	/// <param name="msg"></param>
	public static void Err(string msg) 
	{
        Debug.LogError(FormatMessage(msg));
	}

    private static void HandleLog(string logString, string stackTrace, LogType type)
    {
        if(BuildConfig.ReportingEnabled)
        {
            lock(logDataLock)
            {
                logData += logString + "\n";

                if(type != LogType.Log)
                {
                    logData += stackTrace;
                }
            }
        }

        if(type == LogType.Error)
        {
            SingletonBehaviour<Cydalor.Core.Analytics.Analytics>.Main.LogError(logString + " - " + stackTrace);
        }
    }

    /// <summary>
    /// Uploads the collected log data together with the system info, then shows the user
    /// a system message saying whether the report was sent.
    /// </summary>
    /// <returns></returns>
    public static IEnumerator SendReport()
    {
        byte[] logData = GetLogData();
        string failureReason = null;

        if(logData != null)
        {
            WWWForm form = new WWWForm();
            form.AddBinaryData("report", logData, "reportData.txt");
            
            WWW w = new WWW("http://services.reports.example:3000/SendReport", form);
            yield return w;
            
            if(w.error != null)
            {
                Log(w.error);
                Platform.Main.ShowSystemMessage("Failed sending report", w.error, "Ok");
            }
            else
            {
                Log("Finished Uploading Screenshot");
                Platform.Main.ShowSystemMessage("Report Sent", "Successfully sent report.", "Ok");
            }
        }
        else
        {
            failureReason = "Report send failed because we could not retrieve the device logs.";
        }

        if (failureReason != null)
        {
            Platform.Main.ShowSystemMessage("Failed sending report", failureReason, "Ok");
        }
    }

	private static string FormatMessage(string msg)
	{
        System.Diagnostics.StackFrame stackFrame = new System.Diagnostics.StackFrame(2);
        msg = string.Format("{0} - [{1}] {2}", System.DateTime.Now.ToLongTimeString(), stackFrame.GetMethod().ReflectedType, msg);

		return msg;
	}
    
    public static byte[] GetLogData()
    {
        string systemInfo = GetSystemInfo();
        return System.Text.Encoding.UTF8.GetBytes(systemInfo + logData);
    }

    public static string GetSystemInfo()
    {
        return string.Format(
@"SystemInfo:

deviceModel: {0}
deviceName: {1}
deviceType: {2}
deviceUniqueIdentifier: {3}
graphicsDeviceID: {4}
graphicsDeviceName: {5}
graphicsDeviceVendor: {6}
graphicsDeviceVendorID: {7}
graphicsDeviceVersion: {8}
graphicsMemorySize: {9}
graphicsShaderLevel: {10}
maxTextureSize: {11}
npotSupport: {12}
operatingSystem: {13}
processorCount: {14}
processorType: {15}
supportedRenderTargetCount: {16}
supports3DTextures: {17}
supportsAccelerometer: {18}
supportsComputeShaders: {19}
supportsGyroscope: {20}
supportsImageEffects: {21}
supportsInstancing: {22}
supportsLocationService: {23}
supportsRenderTextures: {24}
supportsRenderToCubemap: {25}
supportsShadows: {26}
supportsSparseTextures: {27}
supportsStencil: {28}
supportsVibration: {29}
systemMemorySize: {30}

",
                    SystemInfo.deviceModel,
                    SystemInfo.deviceName,
                    SystemInfo.deviceType,
                    SystemInfo.deviceUniqueIdentifier,
                    SystemInfo.graphicsDeviceID,
                    SystemInfo.graphicsDeviceName,
                    SystemInfo.graphicsDeviceVendor,
                    SystemInfo.graphicsDeviceVendorID,
                    SystemInfo.graphicsDeviceVersion,
                    SystemInfo.graphicsMemorySize,
                    SystemInfo.graphicsShaderLevel,
                    SystemInfo.maxTextureSize,
                    SystemInfo.npotSupport,
                    SystemInfo.operatingSystem,
                    SystemInfo.processorCount,
                    SystemInfo.processorType,
                    SystemInfo.supportedRenderTargetCount,
                    SystemInfo.supports3DTextures,
                    SystemInfo.supportsAccelerometer,
                    SystemInfo.supportsComputeShaders,
                    SystemInfo.supportsGyroscope,
                    SystemInfo.supportsImageEffects,
                    SystemInfo.supportsInstancing,
                    SystemInfo.supportsLocationService,
                    SystemInfo.supportsRenderTextures,
                    SystemInfo.supportsRenderToCubemap,
                    SystemInfo.supportsShadows,
                    SystemInfo.supportsSparseTextures,
                    SystemInfo.supportsStencil,
                    SystemInfo.supportsVibration,
                    SystemInfo.systemMemorySize);
    }
} //Logger
