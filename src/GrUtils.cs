/*
 * Static helpers: enum parsing and conversion with try-style overloads that catch
 * ArgumentException, a get-or-create dictionary lookup, fixed-length array insert and remove, time
 * and cost formatting, localization lookup through the GrLocalizationManager singleton, an
 * iPhone-only memory report that keeps its last reading in a static field between calls, and
 * whole-file save and load under the app root.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public static class GrUtils
{
	#region Public

	// stringToEnum
	public static bool stringToEnum<T>(string strValue, out T enumValue)
	{
		try 
		{
			// Parsing ignores case, so "english" and "English" give the same value; only
			// ArgumentException becomes a false result with the default value.
			enumValue = (T) System.Enum.Parse(typeof(T), strValue, true);
		}
		catch (ArgumentException) 
		{
			enumValue = default(T);
			return false;
		}
		
		return true;
	}
	
	public static int enumCount<T>()
	{
		// Counts declared names, so two names sharing one value count twice.
		return System.Enum.GetNames(typeof(T)).Length;
	}
	
	// converts enums to ints
	public static int enumToInt<T>(T enumValue)
	{
		return Convert.ToInt32(enumValue);
	}

	public static bool enumToInt<T>(T enumValue, out int intValue)
	{
		try 
		{
			intValue = Convert.ToInt32(enumValue);
		}
		catch (ArgumentException) 
		{
			intValue = 0;
			return false;
		}

		return true;
	}

	public static T intToEnum<T>(int intValue)
	{
		return (T) System.Enum.ToObject(typeof(T), intValue);
	}

	public static bool intToEnum<T>(int intValue, out T enumValue)
	{
		try 
		{
			enumValue = (T) System.Enum.ToObject(typeof(T), intValue);
		}
		catch (ArgumentException) 
		{
			enumValue = default(T);
			return false;
		}

		return true;
	}
	
	public static TValue getOrAddFromDict<TKey, TValue>(Dictionary<TKey, TValue> dict, TKey key) where TValue : new()
	{
		TValue value;
		
		if(!dict.TryGetValue(key, out value))
		{
			// Value types already have a usable default (an int gets 0), while reference types get
			// a fresh instance through the new() constraint, so the stored value is never null.
			value = (default(TValue) != null) ? default(TValue) : Activator.CreateInstance<TValue>();
			dict.Add(key, value);
		}
		
		return value;
	}
	
	// formats the time in minutes and seconds
	public static string formatTimeMinSec (float seconds)
	{
		// Seconds become whole milliseconds and only the minute and second parts print: 125.5
		// gives 2:05, and an hour or more drops the hours, so 3700 gives 1:40.
		TimeSpan time = new TimeSpan (0, 0, 0, 0, (int)(seconds * 1000));
		string stringFormated = string.Format ("{0:0}:{1:00}", time.Minutes, time.Seconds);
		return stringFormated;
	}
	
	public static void insertItem<T>(ref T[] array, int arrayIndex, T item)
	{
		// Length stays fixed: elements from arrayIndex on shift one slot right and the last is
		// dropped, so inserting x at 1 into [a,b,c,d] yields [a,x,b,c].
		int arrayLength = array.Length;
	
		// null '<-shift' those in the middle
		for (int i = arrayLength - 2; i >= arrayIndex; --i)
		{
			array[i + 1] = array[i];
		}
	
		// insert new item
		array[arrayIndex] = item;
	}
	
	public static int removeItem<T>(ref T[] source, T which) where T : IComparable
	{
		int sourceLength = source.Length;
		// Kept entries are compacted to the front in order and the removed count is returned;
		// slots past them keep old contents, so [1,2,1,3] minus 1 becomes [2,3,1,3] and returns 2.
		int j = 0;
		for (int i = 0; i < sourceLength; ++i)
		{
			T val = source[i];
			if (val == null || val.CompareTo(which) != 0)
			{
				source[j] = val;
				++j;
			}
		}
		
		return sourceLength - j;
	}

	// removes item but preserves other elements indices
	public static int removeItemPreserveIndices<T>(T[] source, T which) where T : IComparable
	{
		int sourceLength = source.Length;
		int removedCount = 0;
		
		for (int i = 0; i < sourceLength; ++i)
		{
			T val = source[i];
			if (val != null && val.CompareTo(which) == 0)
			{
				// Matches become the default value in place, so every other element keeps its
				// index.
				source[i] = default(T);
				removedCount++;
			}
		}

		return removedCount;
	}
	
	public static string getLocalizedString(string localizationKey)
	{
		// Returns an empty string rather than null when the manager is absent, the key is empty,
		// or the lookup yields nothing.
		if (!GrSingleton<GrLocalizationManager>.exists() || string.IsNullOrEmpty(localizationKey)) { return string.Empty; }

		string ret = GrSingleton<GrLocalizationManager>.instance.localize(localizationKey);
		if(string.IsNullOrEmpty(ret)) ret = string.Empty;

		return ret;
	}
	
	public static string getCostString(uint currency, Color optionalColor, bool isHardCurrency)
	{
		string currencyString = string.Empty;
		
		if (isHardCurrency) currencyString += Globals.sCashCharacter;
		else currencyString += Globals.sCoinCharacter;
		
		currencyString += optionalColor.ToString();
		
		currencyString += currency.ToString();
		
		return currencyString;
	}
	
	static uint sPreviousMemoryBytes = 0;
	
	public static void calcuateAndPrintOutMemory(string param)
	{
		// only valid for iphone
		if(Application.platform != RuntimePlatform.IPhonePlayer)
		{
			return;
		}
		
		// Collection and cache clearing run before sampling, so the reading reflects memory still
		// held afterwards.
		if(GrSingleton<GrGarbage>.exists())
		{
			GrSingleton<GrGarbage>.instance.collect();
		}
		if(GrSingleton<GrResourceManager>.exists())
		{
			GrSingleton<GrResourceManager>.instance.clearAll();
		}
		
		uint currentMemoryBytes = NUF.CurrentUsedMemory();

		float currentMemoryMB = ((float)currentMemoryBytes) / (1024.0f * 1024.0f);
		// On the first call the previous reading is 0, so the delta equals the whole current
		// usage.
		float prevMemoryMB = ((float)sPreviousMemoryBytes) / (1024.0f * 1024.0f);
		float memoryDelta = currentMemoryMB - prevMemoryMB;
		
		string increaseText = memoryDelta > 0.0f ? "Increased by " + Mathf.Abs(memoryDelta) + "  " + param : "Decreased by" + Mathf.Abs(memoryDelta) + "  " + param;
		
		string newString = string.Format(" Memory output at {0} \n Current Memory: {1}MB ({2}B).\n Previous Memory: {3}MB ({4}B). \n ==== {5}", param, 
			currentMemoryMB, currentMemoryBytes,
			prevMemoryMB, sPreviousMemoryBytes,
			increaseText);
		
		GrDebug.log(newString);
		
		sPreviousMemoryBytes = currentMemoryBytes;
	}

	/// <summary>
	/// Saves the file to external directory
	/// </summary>
	/// <returns>true if the save was successfull</returns>
	/// <param name="fileName">Name of the file</param>
	/// <param name="buffer">Data buffer</param>
	public static bool saveFile(string fileName, byte[] buffer)
	{
		string outputPath = GrOutputFile.getAppRoot() + fileName;

		try
		{
            // FileMode.Create creates or truncates, so the buffer replaces any earlier contents.
            using (FileStream stream = File.Open(outputPath, FileMode.Create))
			{
				stream.Write(buffer, 0, buffer.Length);
				stream.Close();
			}	
		}
		catch(Exception exception)
		{
			// Any exception is logged and reported as false rather than thrown.
			GrDebug.log(string.Format("Failed to save to file '{0}'. Exception {1}", outputPath, exception.ToString()));
			return false;
		}

		return true;
	}

	public static byte[] loadFile(string fileName)
	{
		string outputPath = GrOutputFile.getAppRoot() + fileName;
		
		if(!File.Exists(outputPath))
		{
			// Falls back to the older app root when the file is missing; if it is missing there
			// too, File.Open throws and the catch returns null.
			outputPath = GrOutputFile.getAppRootOld() + fileName;
		}
		
		byte[] buffer = null;
		
		try
		{
			using (FileStream stream = File.Open(outputPath, FileMode.Open))
			{
				int length = (int)stream.Length;
				buffer = new byte[length];
				
				if(buffer == null)
				{
					return null;
				}
				
				int lengthRead = stream.Read(buffer, 0, length);
				
				// A short read returns null instead of a partial buffer.
				if(lengthRead != length)
				{
					return null;					
				}
				
				stream.Close();
			}	
		}
		catch(Exception exception)
		{
			GrDebug.log(string.Format("Failed to load to file '{0}'. Exception {1}", outputPath, exception.ToString()));
			return null;
		}
	
		return buffer;
	}

	#endregion	
}
