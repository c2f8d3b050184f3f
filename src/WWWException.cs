/*
 * Exception whose ToString returns only the text passed to its constructor.
 */
using System;

public class WWWException : Exception
{
	private string excMsg;

	public WWWException(string exc)
	{
		excMsg = exc;
	}

	public override string ToString ()
	{
		return excMsg;
	}
}
