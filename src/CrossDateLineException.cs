using System;
using WebAPI;

/// <summary>
/// after midnight <br/>
/// (24:00 - 00:59)
/// </summary>
public class CrossDateLineException : Exception
{
	/// <summary>
	/// Thrown for times after midnight, 24:00 to 00:59, when an operation crosses into the next
	/// day.
	/// </summary>
	public CrossDateLineException()
		: base()
	{
	}
}
