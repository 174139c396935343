/*
 * Collects asset paths grouped by requested type, then loads them all asynchronously and stores
 * each result by path and type for later lookup. Add fills mTypedManifest. Load runs LoadRoutine
 * as a UniRx coroutine, which wraps every path in an AssetProfile and sends it to Unity Resources,
 * a web download or AssetBundle loading. Bundle entries are grouped per bundle, so each bundle is
 * fetched once through the cache, checked against a static CRC table, passed through a byte filter
 * and opened from memory. All loaders write through Set into mTypedResources, which Get reads.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;
using LitJson;
using Ionic.Zlib;



/// <summary>
/// Asset Loader for Unity5 with CDN.
/// </summary>
public class AssetLoader : IDisposable , IAsyncTask
{
	/// <summary>
	/// Paths still to load, keyed by the type they were requested as; a set, so adding the same
	/// path twice under one type queues it once.
	/// </summary>
	IDictionary<Type, HashSet<string>> mTypedManifest;
	/// <summary>
	/// Loaded assets per requested type and path; Get looks up the same type that Add used, so an
	/// asset added as Texture2D is not found through Get&lt;Object&gt;.
	/// </summary>
	IDictionary<Type, IDictionary<string, UnityEngine.Object>> mTypedResources;

	/// <summary>
	/// Constructor of AssetLoader.
	/// </summary>
	public AssetLoader ()
	{
		mTypedManifest  = new Dictionary<Type, HashSet<string>>();
		mTypedResources = new Dictionary<Type, IDictionary<string, UnityEngine.Object>>();
		isDone          = false;
		error           = null;
		progress        = 0f;
	}

	#region properties
	/// <summary>
	/// true if the task is done.
	/// </summary>
	public bool isDone { get; private set; }
	/// <summary>
	/// null if there was no error.
	/// </summary>
	public Exception error { get; private set; }
	/// <summary>
	/// (0f,1f)
	/// </summary>
	public float progress { get; private set; }
	/// <summary>
	/// Bundles of this loader only that are read from another bundle: bundle key -> bundle key.
	/// </summary>
	public IDictionary<string, string> preferenceChangeAB { get; set; }
	#endregion


	/// <summary>
	/// Clears the internal container (call GC.Collect to cleanup).
	/// </summary>
	public void Dispose()
	{
		// After this both containers are null, so any later Add, Get, Set or Load on this instance
		// throws NullReferenceException.
		mTypedManifest.Clear();
		mTypedResources.Clear();
		
		mTypedManifest  = null;
		mTypedResources = null;
	}


	// ----
	// Enqueue


	/// <summary>
	/// Add path to load as type UnityEngine.Object.
	/// </summary>
	/// <param name="path">Paths.</param>
	public void Add(params string[] path)
	{
		Add<UnityEngine.Object>(path);
	}


	/// <summary>
	/// Add path to load as Specified type.
	/// </summary>
	/// <remarks>
	/// You can acquire an asset by path and type with Get().
	/// </remarks>
	/// <param name="path">Paths.</param>
	/// <typeparam name="T">holding type.</typeparam>
	public void Add<T>(params string[] path) where T : UnityEngine.Object
	{
		var type = typeof(T);
		
		if (!mTypedManifest.ContainsKey(type))
		{
			mTypedManifest[type] = new HashSet<string>();
		}
		
		// UnionWith adds only paths not already queued for this type; the same path under another
		// type becomes a separate entry and a separate load.
		mTypedManifest[type].UnionWith(path);
	}




	// ----
	// Fetch


	/// <summary>
	/// Gets the specified asset by path.
	/// </summary>
	/// <param name="path">Path.</param>
	public UnityEngine.Object Get(string path)
	{
		return Get<UnityEngine.Object>(path);
	}


	/// <summary>
	/// Gets the specified asset by path and type.
	/// </summary>
	/// <param name="path">Path.</param>
	/// <typeparam name="T">holding type.</typeparam>
	public UnityEngine.Object Get<T>(string path) where T : UnityEngine.Object
	{
		var type   = typeof(T);
		// The dictionary indexer already throws KeyNotFoundException when nothing of type T was
		// ever stored, before the null and path checks below run.
		var source = mTypedResources[type];
		
		if (source == null || !source.ContainsKey(path))
		{
			throw new KeyNotFoundException("asset '" + path + "' is not loaded.");
		}
		
		return source[path];
	}


	// ----
	// Store


	void Set(string key, Type type ,UnityEngine.Object asset)
	{
		if (!mTypedResources.ContainsKey(type))
		{
			mTypedResources[type] = new Dictionary<string, UnityEngine.Object>();
		}
		
		// Indexer assignment overwrites, so a second load of the same path and type replaces the
		// earlier asset.
		mTypedResources[type][key] = asset;
	}



	// ----
	// Dequeue


	/// <summary>
	/// Load assets and store.
	/// </summary>
	/// <remarks>
	/// This should be Task. But... not...
	/// </remarks>
	public void Load()
	{
		CommonUI.SetAssetLoaderToLoading( this );

		isDone   = false;
		error    = null;
		progress = 0f;
		
		// Exceptions from LoadRoutine reach the error callback and are kept in error instead of
		// being rethrown; Finally marks the run done on success and on failure alike.
		Observable.FromCoroutine(LoadRoutine)
				  .Finally(() => {
						      progress = 1f;
						      isDone   = true;
					      })
				  .Subscribe(
							_ => {return;},
							ex => {
								       error = ex;
								       return;
							});
	}


	IEnumerator LoadRoutine()
	{
		// Each (path, type) pair gets its own new AssetProfile; AssetProfile does not override
		// equality, so keys stay distinct even when one path was added under two types. Null or
		// empty paths are dropped here.
		var assetProfiles = mTypedManifest
			.SelectMany
			(
				x => x.Value.Select( y => new { key = y, type = x.Key } )
			)
			.Where
			(
				x => !string.IsNullOrEmpty( x.key )
			)
			.ToDictionary
			(
				x => new AssetProfile( x.key ),
				x => x.type
			);
		
		var profilesFromWeb      = new List<AssetProfile>();
		var profilesInBundle     = new List<AssetProfile>();
		var profilesFromResource = new List<AssetProfile>();
		
		foreach (var profile in assetProfiles.Keys)
		{
			if (profile.IsBundledResource)  // in AssetBundle
			{
				profilesInBundle.Add(profile);
			}
			else if (profile.Key.StartsWith("http"))  // from Web
			{
				profilesFromWeb.Add(profile);
			}
			else  // from Resource
			{
				profilesFromResource.Add( profile );
			}
		}
		
		// Maps each bundle key to all profiles inside it, e.g. "cat/pack/a.png" and
		// "cat/pack/b.png" both land under "cat/pack" and the bundle is loaded once.
		var bundledAssets = profilesInBundle
			                    .Select(x => x.BundleKey)
			                    .Distinct()
			                    .ToDictionary(
				key => key,
				key => profilesInBundle.Where(x => x.BundleKey == key).ToArray()
			);

		var globalProgress = new Dictionary<string, float>();
		
		// Web or resource profiles share a Key when one path was added under more than one type;
		// they then share one progress entry.
		foreach (var profile in profilesFromWeb) { globalProgress[profile.Key] = 0f; }
		foreach (var profile in profilesFromResource) { globalProgress[profile.Key] = 0f; }
		// Add is enough here because bundle keys were made distinct above.
		foreach (var key in bundledAssets.Keys) { globalProgress.Add(key, 0f); }
		
		// create operations

		var operations = new List<UniRx.IObservable<Unit>>();
		
		operations.AddRange(profilesFromWeb.Select(profile => Observable.ToObservable(
			LoadFromWeb(
				profile, 
				assetProfiles[profile],
				progress => { globalProgress[profile.Key] = progress; }
			)
		)));
		
		operations.AddRange( profilesFromResource.Select( profile => Observable.ToObservable
		(
			LoadFromResources
			(
				profile,
				assetProfiles[profile],
				progress => { globalProgress[profile.Key] = progress; }
			)
		)));
		
		operations.AddRange( bundledAssets.Keys.Select( key => Observable.ToObservable
		(
			LoadFromAssetBundle
			(
				key,
				bundledAssets[key],
				assetProfiles,
				progress => { globalProgress[key] = progress; }
			)
		)));
		
		// launch operations
		
		var queue = new Queue<UniRx.IObservable<Unit>>(operations);
		
		// Four worker streams share one queue: each worker subscribes to the next dequeued
		// operation only when its current one completes, so at most four loads run at once. Merge
		// joins the workers, and an error in any operation fails the merged task.
		var task =  Observable
			.Repeat(Unit.Default, 4)
			.Select(_ =>
		{
			var subject = new Subject<Unit>();
			
			Action next = null;
			next = () => {
				if (queue.Count == 0)
				{
					subject.OnCompleted();
					return;
				}
				
				queue.Dequeue()
					 .Subscribe(subject.OnNext, subject.OnError, next)
				;
			};
			
			next();
			
			return subject.AsObservable();
		}).Merge()
			.ToLazyTask();
		
		task.Start();
		
		while (task.Status == LazyTask.TaskStatus.Running)
		{
			// Overall progress is the plain average of the entries, so a bundle with many assets
			// weighs the same as one resource; e.g. entries 1.0, 0.5 and 0 give 0.5.
			progress = globalProgress.Sum( x => x.Value ) / globalProgress.Count;
			
			yield return null;
		}

		if (task.Exception != null)
		{
			// Rethrown inside the coroutine so it reaches the error handler set up in Load.
			throw task.Exception;
		}
	}

	
	IEnumerator LoadFromWeb(AssetProfile profile, Type type, Action<float> progress)
	{
		using (var req = new WWW(profile.Key))
		{
			while (!req.isDone)
			{
				progress(req.progress);
				yield return null;
			}
			
			progress(1f);
			
			if (!string.IsNullOrEmpty(req.error))
			{
				throw new WWWErrorException(req);
			}
			
			// The download is always taken as a texture, whatever type was requested.
			Set(profile.Key, type, req.texture);
		}
	}
	
	IEnumerator LoadFromResources(AssetProfile profile, Type type, Action<float> progress)
	{
		var req = Resources.LoadAsync(profile.Key, type);
		
		while (!req.isDone)
		{
			progress(req.progress);
			yield return null;
		}
		
		// Stored as returned by Resources.LoadAsync, so a path with no matching resource stores
		// null rather than failing.
		Set(profile.Key, type, req.asset);
		
		progress(1f);
	}

	/// <summary>
	/// Created on the first bundle load and reused for later bundles of this loader.
	/// </summary>
	BinUtil.Filter mFilter;
	
	IEnumerator LoadFromAssetBundle(string groupKey ,AssetProfile[] profiles, IDictionary<AssetProfile, Type> types, Action<float> progress)
	{
		// preferenceChangeAB can redirect a bundle key to another bundle, which is then downloaded
		// instead; results are still stored under the original profiles' keys.
		var groupProfile = new AssetProfile(preferenceChangeAB != null && preferenceChangeAB.ContainsKey(groupKey) ? preferenceChangeAB[groupKey] : groupKey);

		byte[] bundleSource = null;
		
		bool loadComplete = false;
		bool isRetry = false;
		while ( loadComplete == false )
		{
			// Progress returns to zero at the start of each attempt.
			progress(0f);
			
			var loadSourceTask = Observable.FromCoroutine
			(
				() => LoadAssetBundleSource(
					groupProfile,
					progress,
					x => bundleSource = x
				)
			).ToLazyTask();
			yield return loadSourceTask.Start();

			if (loadSourceTask.Exception != null)
			{
				if (isRetry == true)
				{
					throw loadSourceTask.Exception;
				}
				else
				{
					isRetry = true;
					// On the first failure the cached CRC table is dropped, so the retry fetches
					// it again; a second failure propagates.
					AssetProfile.ClearCRCTable();
				}
			}
			else
			{
				loadComplete = true;
			}
		}

		progress(1f);
		
		if( mFilter == null )
		{
			mFilter = new BinUtil.Filter( AssetConf.BundleFilterKey, AssetConf.BundleFilterIV );
		}
		
		// The downloaded bytes are passed through the filter before Unity can read them as a
		// bundle.
		byte[] binary = mFilter.Return( bundleSource );
		
		var creation = AssetBundle.CreateFromMemory( binary );
		yield return creation;
		
		foreach (var profile in profiles)
		{
			// A profile naming the bundle itself has no internal key and receives the bundle's
			// main asset; otherwise the asset is loaded by the last path segment, e.g.
			// "sub/file.png" loads "file.png".
			if (string.IsNullOrEmpty(profile.InternalKey))
			{
				Set(profile.Key, types[profile], creation.assetBundle.mainAsset);
			}
			else
			{
				Set(profile.Key, types[profile], creation.assetBundle.Load(profile.AssetName, types[profile]));
			}
		}
		
		bundleSource = null;
		binary       = null;
		// Unload(false) frees the bundle but keeps the assets already stored through Set.
		creation.assetBundle.Unload(false);
		creation = null;
	}
	
	// output binary object to 'callback'
	IEnumerator LoadAssetBundleSource(AssetProfile profile, Action<float> progress ,Action<byte[]> callback)
	{
		var crcTask = profile.GetCRC().ToLazyTask();
		yield return crcTask.Start();
		
		if (crcTask.Exception != null)
		{
			throw crcTask.Exception;
		}
		
		// GetCRC yields 0 when the bundle's file name is missing from the table.
		if (crcTask.Result == 0)
		{
			throw new Exception(string.Format("AssetBundle CRC Not Found : {0}", profile.BundleKey));
		}
		
		Debug.Log(string.Format("Load {0} from {1}", profile.Key, profile.AssetBundleURL));
		
		// Version is always 0, so the cache key is effectively the URL alone; passing 0 as the CRC
		// makes Unity skip its CRC check when AssetConf.CheckCRC is off.
		using (var req = WWW.LoadFromCacheOrDownload(
			profile.AssetBundleURL,
			profile.Version,
			AssetConf.CheckCRC ? crcTask.Result : 0
		))
		{
			while (!req.isDone)
			{
				progress(req.progress);
				yield return null;
			}
			
			if (!string.IsNullOrEmpty(req.error))
			{
				throw new WWWErrorException(req);
			}
			
			// The downloaded bundle carries the real bundle as the bytes of its main TextAsset;
			// this outer bundle is unloaded once the bytes are handed on.
			var rawAsset = req.assetBundle.mainAsset as TextAsset;
			
			callback(rawAsset.bytes);
			
			req.assetBundle.Unload(false);
		}
	}
}


/// AssetName : InternalKey.ext
/// Key : Category/BundleName/InternalKey.ext
public class AssetProfile
{
	static readonly string FileNameSalt = "FILE_NAME_SALT";


	public AssetProfile(string key)
	{
		this.Key = key ?? string.Empty;

		// AssetName is the text after the last '/', or the whole key when there is none.
		AssetName = Key.Substring(Key.LastIndexOf('/') + 1);

		
		// The first category that prefixes the key plus "/" wins; a key with no such prefix is not
		// bundled and its bundle fields stay null.
		Category  = AssetConf.BundleCategories
			.FirstOrDefault(x => Key.StartsWith(x + "/"))
			?? string.Empty;

		IsBundledResource = !string.IsNullOrEmpty(Category);
		
		if (IsBundledResource)
		{
			// For category "cat" and key "cat/pack/sub/a.png": BundleName "pack", BundleKey
			// "cat/pack", InternalKey "sub/a.png". For key "cat/pack", BundleKey is the key and
			// InternalKey is empty.
			var localPath = Key.Substring(Category.Length + 1);
			var localsep  = localPath.IndexOf('/');
			
			if (localsep < 0)
			{
				BundleName  = localPath;
				BundleKey	= Key;
				InternalKey = string.Empty;
			}
			else
			{
				BundleName  = localPath.Substring(0, localsep);
				BundleKey	= Category + "/" + BundleName;
				InternalKey = localPath.Substring(localsep + 1);
			}
			
			var fileNameBin  = BinUtil.GetMD5HashBytes(FileNameSalt + BundleKey);
			// The MD5 of the salted bundle key is Base64 encoded with '/' turned into '-' and '='
			// padding removed, giving a name usable in a URL path.
			var fileNameSafe = System.Convert.ToBase64String(fileNameBin)
				.Replace('/', '-')
				.Replace("=", string.Empty);
			
			BundleFileName = fileNameSafe + ".unity3d";
		}
	}
	
	public string Key       { get; private set; }
	public string AssetName { get; private set; }

	public bool IsBundledResource { get; private set; }

	public string Category  { get; private set; }
	
	public string BundleName { get; private set; }
	public string BundleKey  { get; private set; }
	public string InternalKey { get; private set; }

	public string BundleFileName { get; private set; }

	public string AssetBundleURL
	{
		get
		{
			if (!IsBundledResource)
			{
				return string.Empty;
			}
			
			return string.Format(
				"{0}/AssetBundle/{1}/{2}/{3}",
				WebAPI.WebAPIConf.StorageServerPath,
				WebAPI.WebAPIConf.Platform,
				"AssetBundles",
				WWW.EscapeURL(BundleFileName)
			);
		}
	}
	
	public int Version
	{
		get
		{
			return 0;
		}
	}
	
	public bool IsCached
	{
		get
		{
			if (!IsBundledResource)
			{
				return true;
			}
			
			// Non-bundled profiles count as cached; bundles are checked in Unity's cache by URL
			// and the constant Version.
			return Caching.IsVersionCached(AssetBundleURL, Version);
		}
	}


	/// <summary>
	/// Shared by every profile: null until first requested, then a pending AsyncSubject, then a
	/// completed Observable.Return once the table has been parsed.
	/// </summary>
	static UniRx.IObservable<Dictionary<string, uint>> crcTable;
	public static void ClearCRCTable()
	{
		crcTable = null;
	}
 
	public UniRx.IObservable<uint> GetCRC()
	{
		if (crcTable == null)
		{
			var subject = new AsyncSubject<Dictionary<string, uint>>();
			// Stored before the request starts so callers arriving during the download subscribe
			// to the same pending subject instead of starting another request.
			crcTable = subject;
			
			// A random query value gives each fetch a different URL, so an HTTP cache does not
			// return an earlier table.
			string crcTableURL = WebAPI.WebAPIConf.CRCTableURL + "?" + UnityEngine.Random.Range( 10000, 99999 );
			var w = ObservableWWW.Get( crcTableURL );
			
			w.Subscribe(textTable =>
			{
				// Each line is "file name<TAB>crc"; lines with no tab are skipped. A duplicate
				// name or a non-numeric CRC throws, and the error is passed to waiting callers.
				Dictionary<string, uint> table;
				try
				{
					table = textTable.Split('\n')
					                     .Where(x => x.Contains('\t'))
					                     .ToDictionary(x => x.Substring(0, x.IndexOf('\t')),
					                                   x => uint.Parse(x.Substring(x.IndexOf('\t') + 1)))
					;
				}
				catch (Exception ex)
				{
					// After an error crcTable still holds the failed subject, so later calls fail
					// too until ClearCRCTable resets it.
					subject.OnError(ex);
					return;
				}
				
				crcTable = Observable.Return( table );
				
				subject.OnNext(table);
				subject.OnCompleted();
				subject.Dispose();
				subject = null;
			}, ex =>
			{
				subject.OnError(ex);
			});
		}
		// Bundles not listed in the table map to CRC 0, which LoadAssetBundleSource treats as an
		// error.
		return crcTable
			.Select(table => table.ContainsKey(BundleFileName) ? table[BundleFileName] : 0);
	}
}
