/*
 * Keeps one in-memory store per master-data type, indexed by each record's Id string, behind
 * static methods that look up, list, append and clear records. GetContainer hands out the per-type
 * singleton and registers its clear callback, so Reset empties only the types used since the
 * previous Reset and then drops those registrations until a type is used again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

/// <summary>
/// マスタデータ管理クラス
/// </summary>
public class MasterData
{
	private static Dictionary<Type, Action> mReset = new Dictionary<Type, Action>();

	public static void Reset()
	{
		foreach (Action action in mReset.Values)
		{
			if( action != null )
			{
				action();
			}
		}
		mReset.Clear();
	}

	private static DataContainer<T> GetContainer<T>() where T : GenData
	{
		Type type = typeof(T);
		if (!mReset.ContainsKey(type))
		{
			mReset[type] = DataContainer<T>.Reset;
		}
		return DataContainer<T>.GetInstance();
	}

	public static T Get<T>(string id) where T : GenData
	{
		DataContainer<T> container = GetContainer<T>();
		return container.Get(id);
	}

	/// <summary>
	/// カードのマスタ
	/// </summary>
	public static Data.Gen.MstCardInfo GetCard(int id)
	{
		return Get<Data.Gen.MstCardInfo>(id.ToString());
	}

	/// <summary>
	/// アイテムのマスタ
	/// </summary>
	public static Data.Gen.MstItem GetItem(int id)
	{
		return Get<Data.Gen.MstItem>(id.ToString());
	}

	public static IEnumerable<T> All<T>(string id) where T : GenData
	{
		DataContainer<T> container = GetContainer<T>();
		return container.All(id);
	}

	public static IEnumerable<T> All<T>() where T : GenData
	{
		DataContainer<T> container = GetContainer<T>();
		return container.All();
	}

	public static void Set<T>(IEnumerable<T> data) where T : GenData
	{
		DataContainer<T> container = GetContainer<T>();
		container.Set(data);
	}

	/// <summary>
	/// データ保存クラス
	/// </summary>
	/// <typeparam name="T"></typeparam>
	private class DataContainer<T> where T : GenData
	{
		
		private Dictionary<string, T[]> mDataContainer = new Dictionary<string, T[]>();

		private static DataContainer<T> mInstance;

		public static DataContainer<T> GetInstance()
		{
			if (mInstance == null)
			{
				mInstance = new DataContainer<T>();
			}

			return mInstance;
		}

		public static void Reset()
		{
			if (mInstance == null)
			{
				return;
			}
			mInstance.mDataContainer.Clear();
		}

		public T Get(string id)
		{
			// A missing id logs an error and yields null, and so does an id whose array is empty.
			// When an id has several records, only the first one is returned.
			if (!mDataContainer.ContainsKey(id))
			{
				Debug.LogError(string.Format("Not found {0}(ID={1})", typeof(T).Name, id));
				return null;
			}
			var array = mDataContainer[id];
			
			if (array.Length == 0)
			{
				return null;
			}
			
			return array[0];
		}

		public IEnumerable<T> All(string id)
		{
			// An unknown id yields null rather than an empty sequence, so callers must check the
			// result.
			if (!mDataContainer.ContainsKey(id))
			{
				return null;
			}
			return mDataContainer[id];
		}

		public IEnumerable<T> All()
		{
			// Flattens every id's array into one sequence. The order across ids is the
			// dictionary's enumeration order.
			return mDataContainer.Values.SelectMany(x => x);
		}

		public void Set(IEnumerable<T> data)
		{
			// Records are grouped by Id and appended to any existing array, so repeated Set calls
			// accumulate. For example, two records with Id "5" followed by one more gives an array
			// of three, and Get("5") returns the earliest.
			foreach (var g in data.GroupBy(x => x.Id))
			{
				if (mDataContainer.ContainsKey(g.Key))
				{
					mDataContainer[g.Key] = mDataContainer[g.Key].Concat(g).ToArray();
				}
				else
				{
					mDataContainer[g.Key] = g.ToArray();
				}
			}
		}
	}
}
