/*
 * Base class for objects that read settings from a parsed JSONObject. Subclasses call the
 * protected get helpers, and each one forwards to the matching JSONObject method and logs the
 * missing key on failure. isValid then succeeds only if no helper failed and the subclass's
 * OnIsValid check passes. child and url serve only to label log messages.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Template/Helper for building JSON objects.
/// </summary>
public abstract class JSONBuilder
{
	private string child;
	private string url;
	
	// Child must not have failed reading values in.
	private bool isFirstError = true;
	
	protected abstract bool OnIsValid();
	
	// Constructor
	public JSONBuilder(string p_childName, string p_url)
	{
		child = p_childName;
		url = p_url;
		
		Debug.Log("Parsing JSON object " + child + " from url: " + url);
	}
			
	// Helper functions.
	protected bool getArray(JSONObject p_o, string p_key, out List<JSONObject> p_result)
	{
		// p_key plays no part in the lookup; it only names the entry in the error log.
		bool ok = p_o.getArray(out p_result);
		if (!ok)
		{
			logParseError(p_key);
		}
		return ok;
	}
	
	protected bool getChild(JSONObject p_o, string p_key, out JSONObject p_result)
	{
		bool ok = p_o.getChild(p_key, out p_result);
		if (!ok)
		{
			logParseError(p_key);
		}
		return ok;
	}

	protected bool getChildString(JSONObject p_o, string p_key, out string p_result)
	{
		bool ok = p_o.getChildString(p_key, out p_result);
		if (!ok)
		{
			logParseError(p_key);
		}
		return ok;
	}
	
	protected bool getChildFloat(JSONObject p_o, string p_key, out float p_result)
	{
		bool ok = p_o.getChildFloat(p_key, out p_result);
		if (!ok)
		{
			logParseError(p_key);
		}
		return ok;
	}
	
	protected bool getChildInt(JSONObject p_o, string p_key, out int p_result)
	{
		bool ok = p_o.getChildInt(p_key, out p_result);
		if (!ok)
		{
			logParseError(p_key);
		}
		return ok;
	}
	
	protected bool getChildBool(JSONObject p_o, string p_key, out bool p_result)
	{
		bool ok = p_o.getChildBool(p_key, out p_result);
		if (!ok)
		{
			logParseError(p_key);
		}
		return ok;
	}
	
	protected void logParseError(string p_error)
	{
		// The header naming the object and url is logged once per instance, and every failure then
		// logs its own key.
		if (isFirstError)
		{	Debug.LogError("Errors while parsing JSON object " + child + " from url: " + url);
			isFirstError = false;}
		Debug.LogError("Can't find entry: " + p_error);
	}

	// Public functions.
	public bool isValid()
	{
		return isFirstError && OnIsValid();
	}
}
