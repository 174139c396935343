namespace MsgPack.Compiler
{
	/// <summary>
	///		The type of variable.
	/// </summary>
	public enum VariableType
	{
		/// <summary>
		///		Local variable.
		/// </summary>
		Local,
		/// <summary>
		///		Argument variable.
		/// </summary>
		Arg,
	}
}
