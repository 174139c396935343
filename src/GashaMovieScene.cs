/*
 * Plays the gacha draw sequence. The context's PreLoad calls the ExecGasha API, charges the cost
 * locally, refreshes player card data, orders the drawn cards, and loads their images and skill
 * voices. The scene then drives an Animator through the draw, reveals one card per tap after a
 * flick, and hands the same API result and list to the card-list scene. Audio sources under two
 * containers are mirrored into duplicate sources whose volume is scaled by player options each
 * frame. SetContext must be called before Init, and ControlSounds must fill its list before any
 * card is shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using WebAPI.Gen;
using Data.Gen;

/// <summary>
/// The caller fills defenseGasha, gashaID and buttonData before PreLoad runs; PreLoad sets the
/// remaining properties for the scene to read.
/// </summary>
public class GashaMovieSceneContext : ISceneContext
{
	public bool defenseGasha { get; set; }
	public string gashaID { get; set; }
	
	public GetGashaList.GetGashaListResponse.Execbutton buttonData { get; set; }

	public ExecGasha api { get; private set; }
	public List<ExecGasha.ExecGashaResponse.GetList> getList { get; private set; }

	public List<MstCardInfo> getCards { get; private set; }
	
	public AssetLoader assets { get; private set; }
	
	public IEnumerator PreLoad()
	{
		// gashaID must parse as an int, otherwise int.Parse throws before any request is made.
		api = new ExecGasha(int.Parse(gashaID));
		api.Call();
		while (!api .isDone)
		{
			yield return null;
		}

		if (api.error != null)
		{
			// Only a WebAPIException with this error code is handled here: a dialog is shown, and
			// on OK the gacha scene reopens for the same gashaID; any other error is rethrown.
			if (api.error is WebAPI.WebAPIException &&
				(api.error as WebAPI.WebAPIException).ErrorCode == 91302)
			{
                bool closed = false;
                CommonUI.OpenErrorDialog("開催期間が終了しました。", "OK", () => {
                    closed = true;
                    var context = new GashaSceneContext();
                    context.gashaID = gashaID;
                    SceneManager.ChangeScene<GashaSceneContext>("GashaScene", context, false);
                });
                // Keeps PreLoad suspended until the dialog closes, so the scene change in the
                // callback happens before yield break ends loading.
                while (!closed)
                {
                    yield return null;
                }
            }
            else
            {
                throw api.error;
            }
            yield break;
		}

		// gacha
		if (buttonData.cost_type == 1)
		{
			// The balance is reduced locally by the button's cost: cost_type 1 charges Stones, 2
			// charges Medal, and any other type leaves both unchanged.
			PlayerData.Status.Stones -= (int)buttonData.cost;
		}
		else if (buttonData.cost_type == 2)
		{
			PlayerData.Status.Medal -= (int)buttonData.cost;
		}
		TutorialController.Trigger("DrawGasha");
		
		// player info
		var keys = new List<PlayerDataManager.InfoKey>();
		keys.Add(PlayerDataManager.InfoKey.Card);
		// For cost_type 3, item info is refetched together with card info.
		if (buttonData.cost_type == 3)
		{
			keys.Add(PlayerDataManager.InfoKey.Item);
		}
		var getInfo = PlayerDataManager.GetInfo(keys.ToArray()).ToLazyTask();
		yield return getInfo.Start();
		if (getInfo.Exception != null)
		{
			throw getInfo.Exception;
		}
		
		// card list

		getList = api.result.get_list.ToList();
		// Orders by rarity descending, then new_flg descending, then serial_no ascending, so index
		// 0 becomes the highest-rarity card.
		getList.Sort((x, y) =>
			{
				var rarity = (int)
					MasterData.Get<MstCardInfo>(y.card_id.ToString()).mci_rarity -
					(int)MasterData.Get<MstCardInfo>(x.card_id.ToString()).mci_rarity;
				if (rarity != 0)
				{
					return rarity;
				}

				var members_flag = y.new_flg - x.new_flg;
				if (members_flag != 0)
				{
					return members_flag;
				}

				return x.serial_no - y.serial_no;
			});
		// highest rarity card is shown first
		var top = getList[0];
		getList.RemoveAt(0);
		getList.Sort((x, y) => x.serial_no - y.serial_no);
		getList.Insert(0, top);

		// getCards stays index-aligned with getList, and SetViewCard indexes into it.
		getCards = getList.Select(x => MasterData.Get<MstCardInfo>(x.card_id.ToString())).ToList();
		assets = new AssetLoader();
		assets.Add(getCards.Select(x => x.GetImagePath()).ToArray());
		// Voice paths use the same filter as SetViewCard, so every clip it requests from the
		// loader was queued here.
		assets.Add(getCards
			.Where(x => x.mci_specialskill1_id != 0)
			.Select(x => MasterData.Get<MstSpecialSkill>(x.mci_specialskill1_id.ToString()))
			.Where(x => x != null && !String.IsNullOrEmpty(x.mss_voice_key))
			.Select(x => x.GetVoicePath())
			.ToArray());
		assets.Load();
		while (!assets.isDone)
		{
			yield return null;
		}
		
		if (assets.error != null)
		{
			throw assets.error;
		}
	}
}

public class GashaMovieScene : MonoBehaviour, IScene, IScene<GashaMovieSceneContext>
{
	/// <summary>
	/// Adds the squared length of each NGUI drag delta to flickRange and calls onFlick on every
	/// drag event once the total passes flickThreshold.
	/// </summary>
	public class FlickUI : MonoBehaviour
	{
		public System.Action onFlick;
		public float flickRange;
		public float flickThreshold = 50.0f;

		void OnDrag(Vector2 delta)
		{
			// Example: two drags of (5, 5) add 50 each; a total of 50 is not above 50, but the
			// total of 100 after the second drag fires onFlick.
			flickRange += delta.sqrMagnitude;
			if (flickRange < 0.0f)
			{
				flickRange = 0.0f;
			}
			if (flickRange > flickThreshold)
			{
				if (onFlick != null)
				{
					onFlick();
				}
			}
		}
	}

	GameObject IScene.gameObject { get { return base.gameObject; } }

	public Animator movie;
	public UIWidget FlickArea;
	public UITexture CardImage;

	public AudioSource CharacterSkillVoice;

	public Transform SEObjectContainer;
	public Transform VoiceObjectContainer;
	
	private GashaMovieSceneContext mContext;
	/// <summary>
	/// Built by ControlSounds. SetViewCard looks up the CharacterSkillVoice entry here, so that
	/// AudioSource must sit under SEObjectContainer or VoiceObjectContainer.
	/// </summary>
	private List<UnderControlSound> sounds;

	public void SetContext(GashaMovieSceneContext context)
	{
		mContext = context;
	}

	void Awake()
	{
		// Stays hidden until Init activates it.
		movie.gameObject.SetActive(false);
	}
	
	public IEnumerator Init()
	{
		movie.gameObject.SetActive(true);
		CommonUI.Instance.Header.gameObject.SetActive(false);
		CommonUI.Instance.Footer.gameObject.SetActive(false);

		SoundManager.StopBGM();
		
		GetComponentInChildren<AudioListener>().enabled = false;
		// StartCoroutine runs ControlSounds up to its first yield immediately, which fills sounds
		// before SetViewCard(0) below needs it.
		StartCoroutine(ControlSounds());

		var direction = mContext.api.result.direction_list;
		movie.SetBool("Defense", mContext.defenseGasha);
		movie.SetInteger("FirstParam", direction.scene1_weapon_color);
		movie.SetInteger("SecondParam", direction.scene2_words_id);
		movie.SetInteger("ThirdParam", direction.scene3_guren_flg);
		SetViewCard(0);

		var trigger = NGUITools.AddMissingComponent<UIEventTrigger>(FlickArea.gameObject);
		EventDelegate.Set(trigger.onClick, OnTapScreen);
		// The flick detector is only attached once the Animator reaches a FlickWait state.
		StartCoroutine(StateWatchRoutine());

		yield break;
	}

	public IEnumerator Unload()
	{
		yield break;
	}

	public IEnumerator Dispose()
	{
		// Releases the textures and clips loaded in PreLoad.
		mContext.assets.Dispose();
		yield break;
	}

	int currentViewCardIndex;
	private bool SetViewCard(int index)
	{
		// Returns false past the last card, which MoveNext treats as the end of the draw.
		if (index >= mContext.getCards.Count)
		{
			return false;
		}
		currentViewCardIndex = index;

		var card = mContext.getCards[currentViewCardIndex];

		if (card.mci_specialskill1_id != 0)
		{
			var special = MasterData.Get<MstSpecialSkill>(card.mci_specialskill1_id.ToString());
			if (special != null && !String.IsNullOrEmpty(special.mss_voice_key))
			{
				var clip = mContext.assets.Get(special.GetVoicePath()) as AudioClip;
				// Only the duplicate source gets the clip, because ControlSounds cleared the
				// original's clip and audio plays through the duplicate.
				sounds.Find(x => x.Source == CharacterSkillVoice).Replacement.clip = clip;
			}
			else
			{
				sounds.Find(x => x.Source == CharacterSkillVoice).Replacement.clip = null;
			}
		}
		else
		{
			sounds.Find(x => x.Source == CharacterSkillVoice).Replacement.clip = null;
		}

        movie.SetInteger("CardRarity", (int)card.mci_rarity);
		CardImage.mainTexture = mContext.assets.Get(card.GetImagePath()) as Texture;

		return true;
	}

	void OnTapScreen()
	{
		// Tap handling depends on the tag of the current state on Animator layer 0.
		var state = movie.GetCurrentAnimatorStateInfo(0);
		if (state.IsTag("DrawSword"))
		{
			// skip movie
			movie.Play(state.nameHash, 0, 0.99f);
			return;
		}
		if (state.IsTag("FlickWait") || state.IsTag("GashaSlash"))
		{
			// wait for flick input
			return;
		}
		if (state.IsTag("CardDraw"))
		{
			// Taps in the first 10% of a CardDraw clip are ignored.
			if (state.normalizedTime > 0.1f)
			{
				MoveNext();
			}
			return;
		}
		if (state.IsTag("CardDrawLoop"))
		{
			MoveNext();
			return;
		}
		// Any other state restarts CardDraw for the current card.
		movie.Play("CardDraw");
	}

	IEnumerator StateWatchRoutine()
	{
		while (!movie.GetCurrentAnimatorStateInfo(0).IsTag("FlickWait"))
		{
			yield return null;
		}
		
		var flick = NGUITools.AddMissingComponent<FlickUI>(FlickArea.gameObject);
		// The first flick fires the trigger and destroys the component, which ends the wait loop
		// below.
		flick.onFlick = () =>
		{
			movie.SetTrigger("FlickTrigger");
			Destroy(flick);
		};

		while (flick != null)
		{
			yield return null;
		}
	}

	public void MoveNext()
	{
		// Example with 3 cards: from index 2, SetViewCard(3) returns false and GotoResult runs.
		if (SetViewCard(currentViewCardIndex + 1))
		{
			movie.Play("CardDraw");
			return;
		}
		// result
		GotoResult();
	}

	public void GotoResult()
	{
		var context = new GashaGetCardListSceneContext();
		context.gashaID = mContext.gashaID;
		// Passes the existing API result and the ordered list along instead of calling the API
		// again.
		context.api = mContext.api;
		context.getList = mContext.getList;
		SceneManager.ChangeScene<GashaGetCardListSceneContext>("GashaGetCardListScene", context, false);
	}

	// sound whose volume follows the player options
	class UnderControlSound
	{
		public enum Type { BGM, SE, Voice };
		
		public Type SoundType;
		public AudioSource Source;
		public AudioSource Replacement;
		
	}
	
	IEnumerator ControlSounds()
	{
		sounds = new List<UnderControlSound>();

		foreach (var target in SEObjectContainer.GetComponentsInChildren<AudioSource>())
		{
			var sound = new UnderControlSound();
			// Looping sources under the SE container are treated as BGM for volume scaling.
			if (target.loop)
			{
				sound.SoundType = UnderControlSound.Type.BGM;
			}
			else
			{
				sound.SoundType = UnderControlSound.Type.SE;
			}
			sound.Source = target;
			// A second AudioSource on the same object plays the clip; the original supplies only
			// its enabled flag and volume as inputs.
			sound.Replacement = target.gameObject.AddComponent<AudioSource>();
			sounds.Add(sound);
		}
		foreach (var target in VoiceObjectContainer.GetComponentsInChildren<AudioSource>())
		{
			var sound = new UnderControlSound();
			sound.SoundType = UnderControlSound.Type.Voice;
			sound.Source = target;
			sound.Replacement = target.gameObject.AddComponent<AudioSource>();
			sounds.Add(sound);
		}

		foreach (var sound in sounds)
		{
			sound.Replacement.enabled = sound.Source.enabled;
			sound.Replacement.clip = sound.Source.clip;
			sound.Replacement.loop = sound.Source.loop;
			// Clearing the original's clip silences it, so only the duplicate is heard.
			sound.Source.clip = null;
		}

		// Options are read once, so changes made during the movie are not picked up.
		var option = PlayerOption.Load();
		// Unity's overloaded null check ends the loop once this component is destroyed.
		while (this != null)
		{
			foreach (var sound in sounds)
			{
				// Mirrors the original's enabled flag onto the duplicate each frame.
				if (!sound.Source.enabled)
				{
					if (sound.Replacement.enabled)
					{
						sound.Replacement.enabled = false;
					}
					continue;
				}
				
				if (!sound.Replacement.enabled)
				{
					sound.Replacement.enabled = true;
				}

				var rate = 0.0f;
				switch (sound.SoundType)
				{
				case UnderControlSound.Type.BGM:
					rate = option.BgmVolume;
					break;
				case UnderControlSound.Type.SE:
					rate = option.SeVolume;
					break;
				case UnderControlSound.Type.Voice:
					rate = option.VoieVolume;
					break;
				}

				// Example: a source volume of 0.8 with an option of 0.5 plays at 0.4.
				sound.Replacement.volume = sound.Source.volume * rate;
			}
			yield return null;
		}
	}
}
