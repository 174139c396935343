/*
 * Plays and stops BGM, sound effects and voice clips, and sets their volumes, through one
 * persistent object loaded from the SoundManager scene. Static calls go through GetInstance, whose
 * AsyncSubject loads that scene on first use and hands the instance to waiting and later
 * subscribers once Awake publishes it. Each playback is a new child AudioSource named after its
 * clip. Stop finds that child by name and destroys it, and effect and voice children destroy
 * themselves when they finish. Volumes are read from PlayerOption at play time and are saved by
 * the Set methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;

/// <summary>
/// サウンドマネージャー
/// </summary>
public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// It is returned before playback may have started, and source stays null until the play
	/// callback runs, so Stop does nothing until then.
	/// </summary>
	public class SoundHandle
	{
        public AudioSource source;

		public SoundHandle()
		{

		}

		public void Stop()
		{
			if (source != null && source.isPlaying)
			{
				source.Stop();
			}
		}
	}

	/// <summary>
	/// Play の第3引数（重複確認する要素数）に渡す値の名前
	/// </summary>
	public enum Channel
	{
		MainLow = 2,
		SystemVoice = 2,
	}

	/// <summary>
	/// The default type is BGM (0), which is why the BGM entries in GetResource never set it.
	/// </summary>
	class SoundResource
	{
		public string id;
		public AudioClip clip;
		public Type type;

		public enum Type
		{
			BGM = 0,
			SE,
			SystemVoice,
		}
	}

	/// <summary>
	/// Added to non-looping sources; it destroys the child object on the first frame the clip is
	/// not playing, including after Stop.
	/// </summary>
	class SESource : MonoBehaviour
	{
		public AudioSource source;

		void Update()
		{
			if (!source.isPlaying)
			{
				Destroy(gameObject);
			}
		}
	}

	[SerializeField]
	AudioClip[] BGMResources;

	[SerializeField]
	AudioClip[] SEResources;

	[SerializeField]
	AudioClip[] SystemVoiceResources;

    /// <summary>
    /// The first SoundManager to wake; any later copy destroys itself in Awake.
    /// </summary>
    static SoundManager mInstance;
	/// <summary>
	/// Created by the first GetInstance call and cleared in OnDestroy, after which the next call
	/// loads the scene again.
	/// </summary>
	static AsyncSubject<SoundManager> mSubject;
	AudioListener mListener;

	/// <summary>
	/// Built on first lookup from the three serialized arrays and keyed by clip name.
	/// </summary>
	Dictionary<string, SoundResource> mResourceTable;
	/// <summary>
	/// Id of the playing BGM, or null when none is playing; starting another BGM stops this one.
	/// </summary>
	string mCurrentBGMID;
	/// <summary>
	/// Effects and voices played with withoutOverlap, oldest first. Destroyed entries compare equal
	/// to null and are removed on the next play.
	/// </summary>
	List<SESource> NotOverlapSEList = new List<SESource>();
    AudioSource currentBgmSource;

    public static UniRx.IObservable<Unit> Ready()
    {
        // Emits once the instance is ready, or errors if the scene failed to load.
        return GetInstance()
            .Select(_ => Unit.Default);
    }

    /// <summary>
    /// サウンドを出力する
    /// </summary>
    /// <param name="id">サウンドID</param>
    /// <param name="withoutOverlap">重複して再生を抑止する</param>
    /// <param name="overlapCount">重複確認する要素数</param>
	public static void Play(string id, bool withoutOverlap = false, int overlapCount = 2)
	{
		Debug.Log(string.Format("Sound.Play({0})", id));

		// This runs when the instance is published, which may be frames later. An exception inside
		// it, such as an unknown id in the resource table, reaches the error handler below and is
		// logged.
		GetInstance().Do(instance =>
		{
			SoundResource resource = instance.GetResource(id);

            if(resource.type == SoundResource.Type.BGM)
            {
                // Requesting the BGM that is already playing keeps it going instead of restarting
                // it.
                if(instance.mCurrentBGMID == id) { // 流している曲が同じBGMの場合なにもしない
                    return;
                }

                if(!string.IsNullOrEmpty(instance.mCurrentBGMID)) {
                    // The subject has already completed here, so Stop runs at once and the old
                    // child is destroyed before the new source is added.
                    Stop(instance.mCurrentBGMID);
                }

                instance.mCurrentBGMID = id;
            }

			AudioSource source = instance.PlayClip(resource.clip, resource.type, withoutOverlap, overlapCount);

            if(source != null)
            {
                // Optionsから取得
                PlayerOption option = PlayerOption.Load();

                if(resource.type == SoundResource.Type.BGM)
                {
                    // Kept so SetBgmVolume and OnApplicationPause can reach the playing BGM.
                    instance.currentBgmSource = source;
                    source.volume = option.BgmVolume;
                }
                else if(resource.type == SoundResource.Type.SystemVoice)
                {
                    source.volume = option.VoieVolume;
                }
                else
                {
                    source.volume = option.SeVolume;
                }
            }
		}).Subscribe(_ =>
		{
		}, ex =>
		{
			Debug.LogWarning(string.Format("id = {0}の再生に失敗しました. {1}", id, ex.Message));
		});
	}

    /// <summary>
    /// サウンドを出力する
    /// </summary>
    /// <param name="clip">再生するクリップ</param>
    /// <param name="withoutOverlap">重複して再生を抑止する</param>
    /// <param name="overlapCount">重複確認する要素数</param>
    public static SoundHandle Play(AudioClip clip, bool withoutOverlap = false, int overlapCount = 2)
	{
		// Any clip is played as a SystemVoice: it does not loop, it destroys itself when done, and
		// it uses the voice volume. A null clip returns a handle whose source stays null.
		var handle = new SoundHandle();

        if (clip != null)
        {
            Debug.Log(string.Format("Sound.Play({0})", clip.name));

            GetInstance().Do(instance =>
            {
                AudioSource source = instance.PlayClip(clip, SoundResource.Type.SystemVoice, withoutOverlap, overlapCount);
                handle.source = source;

                if (source != null)
                {
                    source.volume = PlayerOption.Load().VoieVolume;
                }

            }).Subscribe(_ =>
            {
            }, ex =>
            {
                Debug.LogWarning(string.Format("{0}の再生に失敗しました. {1}", clip.name, ex.Message));
            });
        }
        else
        {
            Debug.LogWarning("SoundManager.Play clip is null");
        }

		return handle;
	}

	/// <summary>
	/// Destroys the first child whose name equals id. Because children are named after clips, this
	/// also matches sounds started from an AudioClip with that name, and only one copy is removed
	/// per call.
	/// </summary>
	public static void Stop(string id)
	{
		GetInstance().Subscribe(instance =>
		{
			Transform tr = instance.transform.FindChild(id);

			if (tr != null)
			{
				SoundResource resource = instance.GetResource(id);

                if(resource.type == SoundResource.Type.BGM)
                {
                    instance.mCurrentBGMID = null;
                    instance.currentBgmSource = null;
                }

                Destroy(tr.gameObject);
			}
		});
	}

    public static void StopBGM()
    {
        GetInstance().Subscribe(instance =>
        {
            if (!string.IsNullOrEmpty(instance.mCurrentBGMID))
            {
                Stop(instance.mCurrentBGMID);
            }
        });
    }

    /// <summary>
    /// The scene load starts only when the subject is created. A load error is forwarded to the
    /// subject, so every waiting caller and every later caller receives it until the subject is
    /// replaced.
    /// </summary>
    private static UniRx.IObservable<SoundManager> GetInstance()
    {
        if (mSubject == null)
        {
            mSubject = new AsyncSubject<SoundManager>();

            SceneManager.LoadLevelAdditive("SoundManager").ToObservable(false)
                .CatchIgnore((Exception ex) =>
                {
                    mSubject.OnError(ex);
                })
                .Subscribe();
        }

        return mSubject;
    }

    /// <summary>
    /// This depends on GetInstance having created mSubject before the scene loaded; OnNext followed
    /// by OnCompleted releases the waiting callers.
    /// </summary>
    void Awake()
	{
        if(mInstance == null)
        {
            mInstance = this;

            // シーンを分けた時に消えないように
            DontDestroyOnLoad(gameObject);

            // AudioListenerを追加する
            mListener = gameObject.AddComponent<AudioListener>();

            mSubject.OnNext(this);
            mSubject.OnCompleted();
        }
		else
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
        // Only the live instance clears the statics; destroyed duplicates leave them alone.
        if(mInstance == this)
        {
            mInstance = null;
            mSubject = null;
        }
	}

	/// <summary>
	/// Disabling the listener silences all output while paused. On resume, the BGM sample position
	/// is read now, then Play and the saved position are applied one frame later, because Play
	/// starts the clip from the beginning.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
        Debug.Log("SoundManager.OnApplicationPause(" + pauseStatus + ")");

		// アプリケーションが停止したらサウンドの出力もとめる
		mListener.enabled = !pauseStatus;

        // BGMの制御
        if(pauseStatus)
        {
            if (currentBgmSource != null)
            {
                currentBgmSource.Pause();
            }
        }
        else if (currentBgmSource != null)
        {
            var bgmPlaybackTime = currentBgmSource.timeSamples;

            Observable.Return(Unit.Default)
                .DelayFrame(1)
                .Subscribe(_ =>
                {
                    // 再開したらBGMを再生する
                    currentBgmSource.Play();
                    // 最後の音の再生位置まで移動させる
                    currentBgmSource.timeSamples = bgmPlaybackTime;
                });
        }
	}

	/// <summary>
	/// Null entries are skipped. ToDictionary throws if two clips in any of the arrays share a
	/// name, and the indexer throws for an unknown id.
	/// </summary>
	SoundResource GetResource(string id)
	{
		if (mResourceTable == null)
		{
			var bgm = BGMResources
				.Where(x => x != null)
				.Select(clip =>
				{
					var resource = new SoundResource();

					resource.id = clip.name;
					resource.clip = clip;

					return resource;
				});

			var se = SEResources
				.Where(x => x != null)
				.Select(clip =>
				{
					var resource = new SoundResource();

					resource.id = clip.name;
					resource.clip = clip;
					resource.type = SoundResource.Type.SE;

					return resource;
				});

            var systemVoice = SystemVoiceResources
				.Where(x => x != null)
				.Select(clip =>
				{
					var resource = new SoundResource();

					resource.id = clip.name;
					resource.clip = clip;
					resource.type = SoundResource.Type.SystemVoice;

					return resource;
                });

            mResourceTable = bgm
                .Concat(se)
                .Concat(systemVoice)
                .ToDictionary(x => x.id);
		}
		
        return mResourceTable[id];
	}

	/// <summary>
	/// Only BGM loops. For effects and voices played with withoutOverlap, the new source is
	/// appended and every entry after the newest overlapCount is stopped. For example, with
	/// overlapCount 2 and three entries, reversing puts the newest first, and Skip(2) leaves the
	/// oldest, which is stopped and then destroyed by its SESource. Sources played without the flag
	/// are never tracked.
	/// </summary>
	AudioSource PlayClip(AudioClip clip, SoundResource.Type type, bool withoutOverlap = false, int overlapCount = 2)
	{
		AudioSource source = NGUITools.AddChild<AudioSource>(gameObject);
		source.name = clip.name;
		source.clip = clip;

		bool isLoop = (type != SoundResource.Type.SE && type != SoundResource.Type.SystemVoice);

		source.loop = isLoop;

		if (!isLoop)
		{
			var soundSource = source.gameObject.AddComponent<SESource>();
			soundSource.source = source;

            if (type == SoundResource.Type.SE || type == SoundResource.Type.SystemVoice)
            {
                if (NotOverlapSEList.Count > 0) {
                    NotOverlapSEList.RemoveAll(x => x == null);
                }

                if (withoutOverlap)
                {
                    NotOverlapSEList.Add(soundSource);

                    foreach (var duplicationSource in NotOverlapSEList.AsEnumerable().Reverse().Skip(overlapCount))
                    {
                        if (duplicationSource != null)
                        {
                            // 指定した要素数以上の物は消す
                            duplicationSource.source.Stop();
                        }
                    }
                }
			}
        }
 
        source.Play();

		return source;
	}

    public static void SetSeVolume(float volume)
    {
        // Only saves the setting; effects already playing keep their volume, and new ones read it
        // in Play.
        GetInstance().Subscribe(instance =>
        {
            PlayerOption option = PlayerOption.Load();
            option.SeVolume = volume;
            option.Save();
        });
    }

    public static void SetBgmVolume(float volume)
    {
        GetInstance().Subscribe(instance =>
        {
            PlayerOption option = PlayerOption.Load();
            option.BgmVolume = volume;
            option.Save();

            // 再生中BGMがあれば音量を変更する
            if(instance.currentBgmSource != null)
            {
                // Unlike the effect and voice setters, this one also applies the volume to the BGM
                // that is playing.
                instance.currentBgmSource.volume = volume;
            }
        });
    }

    public static void SetVoiceVolume(float volume)
    {
        // Saves the setting only; voices already playing keep their volume.
        GetInstance().Subscribe(instance =>
        {
            PlayerOption option = PlayerOption.Load();
            option.VoieVolume = volume;
            option.Save();
        });
    }
}
