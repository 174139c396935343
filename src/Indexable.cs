/// <summary>
/// 値と並びの番号の組
/// </summary>
public class Indexable<TValue, TIndex>
{
	public TValue value { get; private set; }
	public TIndex index { get; private set; }

	/// <summary>
	/// Both parts are fixed at construction, since the properties have only private setters.
	/// </summary>
	public Indexable(TValue value, TIndex index)
	{
		this.value = value;
		this.index = index;
	}
}
