// Stand-in for UniRx's CompositeDisposable (UniRx stand-in).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
	// Clear disposes the items and keeps the collection usable; after Dispose, anything added is disposed at once.
	public class CompositeDisposable : ICollection<IDisposable>, IDisposable
	{
		readonly List<IDisposable> mItems = new List<IDisposable>();
		bool mDisposed;

		public int Count { get { return mItems.Count; } }

		public bool IsReadOnly { get { return false; } }

		/// <summary>
		/// UniRx throws ArgumentNullException for a null item and locks its list; this stub checks
		/// nothing and takes no lock.
		/// </summary>
		public void Add(IDisposable item)
		{
			if (mDisposed) item.Dispose();
			else mItems.Add(item);
		}

		public bool Remove(IDisposable item)
		{
			if (!mItems.Remove(item)) return false;
			item.Dispose();
			return true;
		}

		public void Clear()
		{
			var items = mItems.ToArray();
			mItems.Clear();
			foreach (var item in items) item.Dispose();
		}

		public void Dispose()
		{
			mDisposed = true;
			Clear();
		}

		public bool Contains(IDisposable item) { return mItems.Contains(item); }

		public void CopyTo(IDisposable[] array, int arrayIndex) { mItems.CopyTo(array, arrayIndex); }

		public IEnumerator<IDisposable> GetEnumerator() { return mItems.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
