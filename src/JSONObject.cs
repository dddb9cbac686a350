/*
 * Wraps one System.Text.Json element and answers typed lookups on it. BuildFromString parses a
 * whole text, accepting trailing commas and skipping comments, and keeps the root. getArray and
 * getChild wrap sub-elements in new instances, so a tree is read by walking down from the root.
 * Each getter reports failure through its bool rather than throwing, and leaves a default in its
 * out parameter.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// A parsed JSON value (object, array or scalar) read by JSONBuilder and its subclasses.
/// </summary>
public class JSONObject
{
    private JsonElement element;

    public JSONObject()
    {
    }

    private JSONObject(JsonElement p_element)
    {
        element = p_element;
    }

    public void BuildFromString(string text)
    {
        try
        {
            using (JsonDocument l_document = JsonDocument.Parse(text ?? string.Empty, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                // The clone stays usable after the document is disposed at the end of the using
                // block.
                element = l_document.RootElement.Clone();
            }
        }
        catch (JsonException l_e)
        {
            UnityEngine.Debug.LogError("JSONObject.BuildFromString(): " + l_e.Message);
            // A failed parse, empty or null text included, leaves an undefined element, so every
            // getter then returns false.
            element = default(JsonElement);
        }
    }

    public bool getArray(out List<JSONObject> result)
    {
        result = null;
        if (element.ValueKind != JsonValueKind.Array)
        {
            return false;
        }
        result = new List<JSONObject>();
        foreach (JsonElement l_item in element.EnumerateArray())
        {
            result.Add(new JSONObject(l_item));
        }
        return true;
    }

    public bool getChild(string key, out JSONObject result)
    {
        JsonElement l_child;
        result = TryGet(key, out l_child) ? new JSONObject(l_child) : null;
        return result != null;
    }

    public bool getChildString(string key, out string result)
    {
        JsonElement l_child;
        result = TryGet(key, out l_child) && l_child.ValueKind == JsonValueKind.String ? l_child.GetString() : null;
        return result != null;
    }

    public bool getChildFloat(string key, out float result)
    {
        JsonElement l_child;
        double l_value = 0;
        bool l_ok = TryGet(key, out l_child) && l_child.ValueKind == JsonValueKind.Number && l_child.TryGetDouble(out l_value);
        // A missing or non-number value leaves 0f here.
        result = (float)l_value;
        return l_ok;
    }

    public bool getChildInt(string key, out int result)
    {
        JsonElement l_child;
        result = 0;
        // TryGetInt32 fails on 2.5 or on numbers outside the int range, so these read as absent,
        // with result 0.
        return TryGet(key, out l_child) && l_child.ValueKind == JsonValueKind.Number && l_child.TryGetInt32(out result);
    }

    public bool getChildBool(string key, out bool result)
    {
        JsonElement l_child;
        bool l_ok = TryGet(key, out l_child) && (l_child.ValueKind == JsonValueKind.True || l_child.ValueKind == JsonValueKind.False);
        result = l_ok && l_child.GetBoolean();
        return l_ok;
    }

    private bool TryGet(string p_key, out JsonElement p_child)
    {
        p_child = default(JsonElement);
        // Only objects have properties, and TryGetProperty throws on other kinds, so the kind is
        // checked first.
        return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(p_key, out p_child);
    }
}
