/*
 * Each instance names one navi message by a text-asset key, the character shown with it and
 * whether its dialog is opened as a cover. The constructor is private, so the set of messages is
 * exactly the static fields below. Show loads the text from "Tutorial/Text/{key}" while the UI is
 * locked. It then hands the text to TutorialController.ShowNaviMessage and completes only after
 * that dialog is closed, so callers can chain several messages in order. A failed load or a failed
 * dialog reaches the caller as an error of the returned observable.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using System;

public class TutorialNavi {

	private string key;	// テキスト参照先
	/// <summary>
	/// Chosen from the private enum; Show turns it into one true and one false for the Shinoa and
	/// Guren visibility flags.
	/// </summary>
	private NaviChara chara;
	/// <summary>
	/// Passed unchanged as the isCover argument of TutorialController.ShowNaviMessage, which hands
	/// it to CommonUI.OpenDialog.
	/// </summary>
	private bool cover;

	/// <summary>
	/// Private, so no messages exist beyond the static fields; cover defaults to true when the
	/// argument is left out.
	/// </summary>
	private TutorialNavi(string key, NaviChara chara, bool cover = true)
	{
		this.key = key;
		this.chara = chara;
		this.cover = cover;
	}

	//----------------------------------
	// TutorialNaviController参照先
	//----------------------------------
	public static readonly TutorialNavi TutorialPhase01_Area1_Select = new TutorialNavi("TutorialPhase01_Area1_Select", NaviChara.Shinoa, true);
	/// <summary>
	/// Apart from the DefenseBattleMessage entries, each key equals its field name and becomes the
	/// asset path, e.g. "Tutorial/Text/TutorialPhase01_Quest1_Select"; a key without a matching
	/// asset fails in the loader or shows blank text, depending on what the loader reports.
	/// </summary>
	public static readonly TutorialNavi TutorialPhase01_Quest1_Select = new TutorialNavi("TutorialPhase01_Quest1_Select", NaviChara.Shinoa, true);
	/// <summary>
	/// Every Phase02 entry passes cover false, unlike the Phase01 entries above.
	/// </summary>
	public static readonly TutorialNavi TutorialPhase02_Battle01_Intro = new TutorialNavi("TutorialPhase02_Battle01_Intro", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle02_Conditions = new TutorialNavi("TutorialPhase02_Battle02_Conditions", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle03_ProgressBar01_Intro = new TutorialNavi("TutorialPhase02_Battle03_ProgressBar01_Intro", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle03_ProgressBar02_Base = new TutorialNavi("TutorialPhase02_Battle03_ProgressBar02_Base", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle03_ProgressBar03_Player = new TutorialNavi("TutorialPhase02_Battle03_ProgressBar03_Player", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle03_ProgressBar04_Enemy = new TutorialNavi("TutorialPhase02_Battle03_ProgressBar04_Enemy", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle03_ProgressBar05_Distance = new TutorialNavi("TutorialPhase02_Battle03_ProgressBar05_Distance", NaviChara.Shinoa, false);
    public static readonly TutorialNavi TutorialPhase02_Battle04_Sortie01_Intro = new TutorialNavi("TutorialPhase02_Battle04_Sortie01_Intro", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle04_Sortie02 = new TutorialNavi("TutorialPhase02_Battle04_Sortie02", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle05_AutoAttack = new TutorialNavi("TutorialPhase02_Battle05_AutoAttack", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle06_Strength01_Intro = new TutorialNavi("TutorialPhase02_Battle06_Strength01_Intro", NaviChara.Shinoa, false);
    public static readonly TutorialNavi TutorialPhase02_Battle06_Strength02 = new TutorialNavi("TutorialPhase02_Battle06_Strength02", NaviChara.Shinoa, false);
    public static readonly TutorialNavi TutorialPhase02_Battle06_Strength03_Step = new TutorialNavi("TutorialPhase02_Battle06_Strength03_Step", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle07_Cost01_Intro = new TutorialNavi("TutorialPhase02_Battle07_Cost01_Intro", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle07_Cost02 = new TutorialNavi("TutorialPhase02_Battle07_Cost02", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle07_Cost03_Recovery = new TutorialNavi("TutorialPhase02_Battle07_Cost03_Recovery", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle08_Cost04_Intro = new TutorialNavi("TutorialPhase02_Battle08_Cost04_Intro", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle08_Cost05_LvUp = new TutorialNavi("TutorialPhase02_Battle08_Cost05_LvUp", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle08_Cost06_Merit = new TutorialNavi("TutorialPhase02_Battle08_Cost06_Merit", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle09_Summary = new TutorialNavi("TutorialPhase02_Battle09_Summary", NaviChara.Shinoa, false);
	public static readonly TutorialNavi TutorialPhase02_Battle10_Result = new TutorialNavi("TutorialPhase02_Battle10_Result", NaviChara.Shinoa, false);
	/// <summary>
	/// Phase03 entries go back to cover true.
	/// </summary>
	public static readonly TutorialNavi TutorialPhase03_Reward = new TutorialNavi("TutorialPhase03_Reward", NaviChara.Shinoa, true);
	public static readonly TutorialNavi TutorialPhase03_Gasha01_Intro = new TutorialNavi("TutorialPhase03_Gasha01_Intro", NaviChara.Shinoa, true);
	public static readonly TutorialNavi TutorialPhase03_Gasha02_ = new TutorialNavi("TutorialPhase03_Gasha02_", NaviChara.Shinoa, true);
	public static readonly TutorialNavi TutorialPhase03_Gasha03_Lottery = new TutorialNavi("TutorialPhase03_Gasha03_Lottery", NaviChara.Shinoa, true);
	public static readonly TutorialNavi TutorialPhase03_Troops = new TutorialNavi("TutorialPhase03_Troops", NaviChara.Shinoa, true);
	public static readonly TutorialNavi TutorialPhase03_Area2_Select = new TutorialNavi("TutorialPhase03_Area2_Select", NaviChara.Shinoa, true);
    public static readonly TutorialNavi TutorialPhase03_Quest2_Select = new TutorialNavi("TutorialPhase03_Quest2_Select", NaviChara.Shinoa, true);
    public static readonly TutorialNavi TutorialPhase03_Support2_Select = new TutorialNavi("TutorialPhase03_Support2_Select", NaviChara.Shinoa, true);
	/// <summary>
	/// Phase04 is the only group that shows Guren, and all of its entries pass cover false.
	/// </summary>
	public static readonly TutorialNavi TutorialPhase04_Battle01_Intro = new TutorialNavi("TutorialPhase04_Battle01_Intro", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle02_Review = new TutorialNavi("TutorialPhase04_Battle02_Review", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle03_Special01_Intro = new TutorialNavi("TutorialPhase04_Battle03_Special01_Intro", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle03_Special02 = new TutorialNavi("TutorialPhase04_Battle03_Special02", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle04_Supporters = new TutorialNavi("TutorialPhase04_Battle04_Supporters", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle05_Attribute01_Intro = new TutorialNavi("TutorialPhase04_Battle05_Attribute01_Intro", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle05_Attribute02_Overview = new TutorialNavi("TutorialPhase04_Battle05_Attribute02_Overview", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle05_Attribute03_Display = new TutorialNavi("TutorialPhase04_Battle05_Attribute03_Display", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle05_Attribute04_Correlation = new TutorialNavi("TutorialPhase04_Battle05_Attribute04_Correlation", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle06_Move01_Intro = new TutorialNavi("TutorialPhase04_Battle06_Move01_Intro", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle06_Move02_Gauge = new TutorialNavi("TutorialPhase04_Battle06_Move02_Gauge", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle06_Move03_Overview = new TutorialNavi("TutorialPhase04_Battle06_Move03_Overview", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle06_Place01_Intro = new TutorialNavi("TutorialPhase04_Battle06_Place01_Intro", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle06_Place02_Overview = new TutorialNavi("TutorialPhase04_Battle06_Place02_Overview", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle07_AllAttack01_Intro = new TutorialNavi("TutorialPhase04_Battle07_AllAttack01_Intro", NaviChara.Guren, false);
    public static readonly TutorialNavi TutorialPhase04_Battle07_AllAttack02_Break = new TutorialNavi("TutorialPhase04_Battle07_AllAttack02_Break", NaviChara.Guren, false);
    public static readonly TutorialNavi TutorialPhase04_Battle08_Save01_Intro = new TutorialNavi("TutorialPhase04_Battle08_Save01_Intro", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle08_Save02 = new TutorialNavi("TutorialPhase04_Battle08_Save02", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle09_PlaceChange01_Intro = new TutorialNavi("TutorialPhase04_Battle09_PlaceChange01_Intro", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle09_PlaceChange02_Flick = new TutorialNavi("TutorialPhase04_Battle09_PlaceChange02_Flick", NaviChara.Guren, false);
	public static readonly TutorialNavi TutorialPhase04_Battle09_Summary = new TutorialNavi("TutorialPhase04_Battle09_Summary", NaviChara.Guren, false);
	/// <summary>
	/// Phase05 entries show Shinoa with cover true.
	/// </summary>
	public static readonly TutorialNavi TutorialPhase05_Medal01_Intro = new TutorialNavi("TutorialPhase05_Medal01_Intro", NaviChara.Shinoa, true);
	public static readonly TutorialNavi TutorialPhase05_Medal02 = new TutorialNavi("TutorialPhase05_Medal02", NaviChara.Shinoa, true);
	public static readonly TutorialNavi TutorialPhase05_Defense = new TutorialNavi("TutorialPhase05_Defense", NaviChara.Shinoa, true);
	public static readonly TutorialNavi TutorialPhase05_MyPage = new TutorialNavi("TutorialPhase05_MyPage", NaviChara.Shinoa, true);
	public static readonly TutorialNavi TutorialPhase05_Title = new TutorialNavi("TutorialPhase05_Title", NaviChara.Shinoa, true);

    /// <summary>
    /// These keys use a lowercase form that differs from the field names, e.g.
    /// DefenseBattleMessage1 loads "Tutorial/Text/defense_battle_message_1".
    /// </summary>
    public static readonly TutorialNavi DefenseBattleMessage1 = new TutorialNavi("defense_battle_message_1", NaviChara.Shinoa, true);
    public static readonly TutorialNavi DefenseBattleMessage2 = new TutorialNavi("defense_battle_message_2", NaviChara.Shinoa, true);
    public static readonly TutorialNavi DefenseBattleMessage3 = new TutorialNavi("defense_battle_message_3", NaviChara.Shinoa, true);
    public static readonly TutorialNavi DefenseBattleMessage4 = new TutorialNavi("defense_battle_message_4", NaviChara.Shinoa, true);


	/// <summary>
	/// With only two values, Show always passes true for exactly one character; e.g.
	/// TutorialPhase04_Battle01_Intro passes showShinoa false and showGuren true.
	/// </summary>
	private enum NaviChara
	{
		Shinoa,
		Guren,
	}

	// ------------------------------------------------------------------

	/// <summary>
	/// ナビを表示する
	/// ナビが消えるまでWaitする
	/// </summary>
	public UniRx.IObservable<Unit> Show()
	{
		// The routine runs when the returned observable is subscribed to. The observable completes
		// once the dialog is closed, and load or dialog failures arrive as its error.
		return ShowRoutine().ToObservable();
	}

	private IEnumerator ShowRoutine()
	{
		// Stays empty if the asset is missing or is not a TextAsset; in that case the dialog still
		// opens, with blank text.
		string message = string.Empty;

		// テキストアセットの作成
		using(CommonUI.UILock())
		using(var loader= new AssetLoader())
		{
			// The UI lock and the loader cover only this load. Both are released when the using
			// block ends, before the dialog opens, so the dialog itself is not under this lock.
			var assetKey = string.Format("Tutorial/Text/{0}", key);

			loader.Add(assetKey );
			loader.Load();
			// Checks again once per frame until the loader reports that it is done.
			while (!loader.isDone) { yield return null; }
			// A load error is thrown from the routine, so no dialog opens and subscribers of Show
			// receive the error.
			if (loader.error != null)
			{
				throw loader.error;
			}
			var asset = loader.Get(assetKey) as TextAsset;
			if (asset != null)
			{
				message = asset.text;
			}
		}
			
		// Show
		var naviTask = TutorialController.ShowNaviMessage(message, chara == NaviChara.Shinoa, chara == NaviChara.Guren, cover).ToLazyTask();
		// Waits until ShowNaviMessage completes, which happens only after the player closes the
		// dialog.
		yield return naviTask.Start();
		// The lazy task holds a failure instead of throwing it, so it is rethrown here to reach
		// subscribers of Show.
		if (naviTask.Exception != null)
		{
			throw naviTask.Exception;
		}
	}
}
