// The screen as text for the `show` command, and text typed into a widget.
using System;
using System.Text;
using UnityEngine;

public static class ScreenView
{
    public static string Describe()
    {
        StringBuilder l_text = new StringBuilder();
        l_text.AppendLine("time " + Time.time.ToString("0.00"));
        return l_text.ToString();
    }

    public static void Type(GameObject p_widget, string p_text)
    {
        throw new NotSupportedException("no text widget on " + p_widget.name);
    }
}
