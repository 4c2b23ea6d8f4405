using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------------------------------------
//------------------------------------------------------------------------------------------------------------
// Init:						//  This class performs a GET command against Amazon S3 to retrieve JSON configuration data
//------------------------------------------------------------------------------------------------------------
//------------------------------------------------------------------------------------------------------------
public class AmazonS3JsonFile
{
	//--------------------------------------------------------------------------------------------------------
	// Constants & Enums
	//--------------------------------------------------------------------------------------------------------
	private const string kS3Url = "https://s3-us-west-2.amazonaws.com";
	private const string kS3BucketName = "example-config-bucket";
	private const int kRemoteLifespanSeconds = 86400;				// How long until a remote pull can be re-pulled from the server.

	public enum RequestState
	{
		WAITING = 0,
		SUCCEEDED = 1,
		FAILED = 2,
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Parameters
	//--------------------------------------------------------------------------------------------------------
	public event Action <RequestState> RequestStateUpdated = delegate
		{};

	private Dictionary <string, object> localDict;
	private Dictionary <string, object> savedDict;
	private Dictionary <string, object> remoteDict;
	
	private string netFileName = string.Empty;
	
	/// <summary>
	/// Starts as FAILED rather than WAITING so that the first ReloadFromServer is allowed to start
	/// a download.
	/// </summary>
	private RequestState requestState = RequestState.FAILED;
    
    /// <summary>
    /// The default lies far in the past, so a file with no stored receive time counts as expired.
    /// </summary>
    private DateTime remoteReceivedTime = new DateTime(1970, 1, 1); 	// Year 1970 is the start of Unix time.
		

	//--------------------------------------------------------------------------------------------------------
	// This function is the constructor
	//--------------------------------------------------------------------------------------------------------
	public AmazonS3JsonFile(string localFileResourcesPath) : this(localFileResourcesPath, string.Empty, false) {}

	//--------------------------------------------------------------------------------------------------------
	// This function is the constructor
	//--------------------------------------------------------------------------------------------------------
	public AmazonS3JsonFile(string localFileResourcesPath, string remoteFileName, bool forceRemoteUpdate = false)
	{
		netFileName = remoteFileName;
		
		// Load local and cached data sets.
		//--------------------------------
		if (!string.IsNullOrEmpty (localFileResourcesPath))
		{
			LoadLocalJson(localFileResourcesPath);
		}
			
		// Remote data loads after the other ones as we might need to replace them.
		if (!string.IsNullOrEmpty (netFileName))
		{
			LoadSavedJson();
			
			// The receive time is stored per remote file name, so several instances with different
			// files keep separate timers.
			string receiveTime = PlayerPrefs.GetString("s3ReceiveTime_" + netFileName, string.Empty);
			if (!string.IsNullOrEmpty(receiveTime))
			{
				// If parsing fails, TryParse sets the out value to DateTime.MinValue, which still
				// counts as expired.
				DateTime.TryParse(receiveTime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out remoteReceivedTime);
			}
			
			ReloadFromServer(forceRemoteUpdate);
		}
	}

	//--------------------------------------------------------------------------------------------------------
	// This function reloads remote data.
	//--------------------------------------------------------------------------------------------------------
	public void ReloadFromServer(bool force = false)
	{
		// Seconds since the last successful download, in local time. The 1970 default makes
		// this huge, so a first run always qualifies as stale.
		double secondsSinceUpdate = DateTime.Now.Subtract(remoteReceivedTime).TotalSeconds;
		
		// Fetch when the last download is over a day old (86400 s), when no cached copy could be
		// read, or when forced.
		if (secondsSinceUpdate > kRemoteLifespanSeconds || savedDict == null || force)
		{
			// Only one download runs at a time; a call while WAITING is ignored even if forced.
			if (GetRemoteRequestState() != RequestState.WAITING)
			{
				// The coroutine runs on the Threes singleton, so that object must exist before any
				// remote file name is given.
				Threes.I.StartCoroutine(LoadRemoteJson());
				// Set after starting the coroutine; LoadRemoteJson sets WAITING again itself, so
				// listeners may see WAITING twice.
				SetRemoteRequestState (RequestState.WAITING);
			}
		}
	}

	//--------------------------------------------------------------------------------------------------------
	// This function returns the load status of this class.
	//--------------------------------------------------------------------------------------------------------
	public RequestState GetRemoteRequestState()
	{
		return requestState;
	}
	
	//--------------------------------------------------------------------------------------------------------
	// This gets a string value from the JSON data if it exists.
	//--------------------------------------------------------------------------------------------------------
	public string GetStringValue(string key, string defaultValue = "")
	{
		string return_value = defaultValue;
		System.Object value = GetValue(key);
		// The type must match exactly; a number or bool stored under the key yields the default.
		if (value != null && value.GetType() == typeof(string))
		{
			return_value = (string)value;
		}
		return return_value;
	}

	//--------------------------------------------------------------------------------------------------------
	// This gets an int value from the JSON data if it exists.
	//--------------------------------------------------------------------------------------------------------
	public int GetIntValue(string key, int defaultValue = 0)
	{
		int return_value = defaultValue;
		System.Object value = GetValue(key);
		if (value != null)
		{
			// Numbers from the JSON may arrive as long or double. A double is truncated toward
			// zero, so 2.9 becomes 2. A long outside int range wraps when cast.
			if (value.GetType() == typeof(int))
			{
				return_value = (int)value;
			}
			else if (value.GetType() == typeof(double))
			{
				return_value = (int)((double)value);
			}
			else if (value.GetType() == typeof(long))
			{
				return_value = (int)((long)value);
			}
		}
		return return_value;
	}

	//--------------------------------------------------------------------------------------------------------
	// This gets a double value from the JSON data if it exists.
	//--------------------------------------------------------------------------------------------------------
	public double GetDoubleValue(string key, double defaultValue = 0.0)
	{
		double return_value = defaultValue;
		System.Object value = GetValue(key);
		if (value != null)
		{
			if (value.GetType() == typeof(int))
			{
				return_value = (double)((int)value);
			}
			else if (value.GetType() == typeof(double))
			{
				return_value = (double)value;
			}
			else if (value.GetType() == typeof(long))
			{
				return_value = (double)((long)value);
			}
		}
		return return_value;
	}

	//--------------------------------------------------------------------------------------------------------
	// This gets a bool value from the JSON data if it exists.
	//--------------------------------------------------------------------------------------------------------
	public bool GetBoolValue(string key, bool defaultValue = false)
	{
		bool return_value = defaultValue;
		System.Object value = GetValue(key);
		// Only a JSON true or false counts; the strings "true" and "false" return the default.
		if (value != null && value.GetType() == typeof(bool))
		{
			return_value = (bool)value;
		}
		return return_value;
	}

	//--------------------------------------------------------------------------------------------------------
	// This function loads local data.
	//--------------------------------------------------------------------------------------------------------
	private void LoadLocalJson(string resourcePath)
	{
		TextAsset textAsset = Resources.Load(resourcePath, typeof(TextAsset)) as TextAsset;
		if (textAsset != null)
		{
			TryParseJson(textAsset.text, out localDict);
		}
	}


	//--------------------------------------------------------------------------------------------------------
	// This function loads previously downloaded JSON data that is persisted.
	//--------------------------------------------------------------------------------------------------------
	private void LoadSavedJson()
	{
		string filename = GetInternalDataPath() + "/" + netFileName;
		if (File.Exists(filename))
		{
			using (StreamReader sr = new StreamReader(filename))
			{
				string encryptedText = sr.ReadToEnd();
				// The cached file is stored encrypted and must be decrypted before parsing. If
				// parsing fails, savedDict stays null, which in turn forces a new download.
				TryParseJson(Crypto.Decrypt(encryptedText), out savedDict);
			}
		}
	}

	//--------------------------------------------------------------------------------------------------------
	// This function loads remote JSON data from Amazon S3.
	//--------------------------------------------------------------------------------------------------------
	private IEnumerator LoadRemoteJson()
	{
		// Cleared first so GetValue falls back to the cached and bundled data while the request is
		// pending and after any failure.
		remoteDict = null;
		
		SetRemoteRequestState (RequestState.WAITING);
		WWW fileDownload = new WWW (kS3Url + "/" + kS3BucketName + "/" + netFileName);
		yield return fileDownload;	// ... and wait for it to finish
		// Empty text counts as failure, whether from a network error or from an empty file.
		if (!string.IsNullOrEmpty(fileDownload.text))
		{
			Debug.Log("Received file data from Amazon");
			bool parseSuccessful = TryParseJson(fileDownload.text, out remoteDict);
			// Unparseable data is neither cached nor given a receive time, so the next reload
			// tries again.
			if (!parseSuccessful)
			{
				Debug.Log("JSON data " + netFileName + " loaded from Amazon S3 is mangled!");
				SetRemoteRequestState (RequestState.FAILED);
				yield break;
			}
			
			// The raw downloaded text, not the parsed data, is encrypted and replaces the cache.
			// The receive time is written only after this.
			StreamWriter sw = File.CreateText(GetInternalDataPath() + "/" + netFileName);
			if (sw != null)
			{
				sw.Write(Crypto.Encrypt(fileDownload.text));
				sw.Close();
			}
			
			remoteReceivedTime = DateTime.Now;
			// Stored in the round-trip format; the constructor reads it back with
			// DateTime.TryParse in the invariant culture.
			PlayerPrefs.SetString("s3ReceiveTime_" + netFileName, remoteReceivedTime.ToString("o"));
			
			Debug.Log("Saved receive time: " + remoteReceivedTime.ToString());
			
			// Saving explicitly keeps the receive time if the app is killed before Unity saves on
			// its own.
			PlayerPrefs.Save();
			SetRemoteRequestState (RequestState.SUCCEEDED);
		}
		else
		{
			Debug.Log("Request file data from Amazon failed: " + fileDownload.error);
			SetRemoteRequestState (RequestState.FAILED);
		}
	}
	
	//--------------------------------------------------------------------------------------------------------
	// This functions parses the passed JSON data and outputs the JSON data.
	//--------------------------------------------------------------------------------------------------------
	private bool TryParseJson(string jsonText, out Dictionary <string, object> jsonDict)
	{
		bool parseSuccess = false;
		jsonDict = null;
		
		try
		{
			if (jsonText != null)
			{
				System.Object parsed = MiniJSON.Json.Deserialize(jsonText);		
		
				// A JSON root that is not an object, such as an array, counts as a failed parse.
				if(parsed is Dictionary<string, object>)
				{
					jsonDict = (Dictionary<string, object>) parsed; 
					parseSuccess = true;
				}
			}
		}
		catch (Exception ex)
		{
			Debug.Log("Error parsing JSON: " + ex.Message);
		}
		
		return parseSuccess;
	}

	//--------------------------------------------------------------------------------------------------------
	// This function sets the load status of this class.
	//--------------------------------------------------------------------------------------------------------
	private void SetRemoteRequestState(RequestState pNewRequestState)
	{
		requestState = pNewRequestState;
		RequestStateUpdated.Invoke(requestState);
	}
	
	//--------------------------------------------------------------------------------------------------------
	// This function fetches the JSON data from the local bundle, save data, or latest Amazon S3 Cloud Bucket
	//--------------------------------------------------------------------------------------------------------
	private System.Object GetValue(string key)
	{
		// Remote Data
		if (remoteDict != null && remoteDict.ContainsKey(key))
		{
			return remoteDict[key];
		}

		// Persisted Data
		if (savedDict != null && savedDict.ContainsKey(key))
		{
			return savedDict[key];
		}
		
		if (localDict != null && localDict.ContainsKey(key))
		{
			return localDict[key];
		}
		
		return null;
	}

	//--------------------------------------------------------------------------------------------------------
	// This function fetches the path to the application data folder.
	//--------------------------------------------------------------------------------------------------------
	private string GetInternalDataPath()
	{
		return AndroidHelper.GetInternalDataPath();
	}
	
}
