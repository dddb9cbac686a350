/*
 * Request that carries only a type, with url, form and both callbacks set to null.
 */
using System;

public class MessageWebServerAbort : MessageWebServer
{
	public MessageWebServerAbort(Type p_type) : base(p_type, null, null, null, null)
	{
	}
}
