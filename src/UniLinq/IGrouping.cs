/*
 * A sequence of elements that share one key, exposed through the Key property.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace UniLinq
{
	public interface IGrouping<TKey, TElement> : IEnumerable<TElement>
	{
		TKey Key { get; }
	}
}
