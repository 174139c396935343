/*
 * Plays the context's scenario script: Init takes an enumerator over its elements and shows the
 * first line, and each tap resumes it from there. When the elements run out, the tutorial finish
 * flags are sent first, then CallChangeScene runs, or the tutorial's in-progress scene when it is
 * null. A send failure goes to SceneManager.ErrorHandler instead.
 */
using System.Collections;
using System.Collections.Generic;
using TalkScenario;
using UniRx;
using UnityEngine;

/// <summary>
/// 会話シーン
/// シナリオを頭から順に、セリフごとにタップで進め、読み終えたらコンテキストの次のシーンへ
/// </summary>
public class TalkScene : MonoBehaviour, IScene<TalkSceneContext>
{
	public UITexture Background;
	public UITexture Character;
	public UILabel Speaker;
	public UILabel Text;

	TalkSceneContext mContext;
	IEnumerator<TalkScenarioScriptNode> mNodes;
	bool mFinished;

	public void SetContext(TalkSceneContext context)
	{
		mContext = context;
	}

	public IEnumerator Init()
	{
		mNodes = mContext.ScenarioScript.Elements.GetEnumerator();
		// SetContext must come first, and a script with no p node finishes right here.
		Next();
		yield break;
	}

	public IEnumerator Unload()
	{
		yield break;
	}

	public IEnumerator Dispose()
	{
		// The scene disposes the context's AssetLoader, which every texture and audio lookup reads
		// from.
		mContext.assets.Dispose();
		yield break;
	}

	// 画面のタップ
	void OnClick()
	{
		if (!mFinished)
		{
			Next();
		}
	}

	// 次のセリフまで進める、背景と立ち絵はその間に差し替える
	void Next()
	{
		// background and chara apply immediately and the loop continues; only p stops it, and
		// other tags are skipped.
		while (mNodes.MoveNext())
		{
			var node = mNodes.Current;
			var path = node.GetResourcePath();
			switch (node.TagName)
			{
			case "background":
				Background.mainTexture = path == null ? null : mContext.assets.Get(path) as Texture;
				break;
			case "chara":
				Character.mainTexture = path == null ? null : mContext.assets.Get(path) as Texture;
				break;
			case "p":
				Speaker.text = node.Attribute.ContainsKey("name") ? node.Attribute["name"] : string.Empty;
				Text.text = node.Text;
				if (path != null)
				{
					SoundManager.Play(mContext.assets.Get(path) as AudioClip);
				}
				return;
			}
		}
		// Set before sending, so later taps cannot run the finish a second time.
		mFinished = true;
		// チュートリアルのプロローグ(名前入力を含む)は済んだことをサーバーに送ってから
		// クエストのプロローグ、エピローグもチュートリアルの段階なら済んだことを送る
		var finish = mContext.TutorialScript
			? TutorialController.SendFinishFlag(TutorialFlag.RegisterName).SelectMany(_ => TutorialController.SendFinishFlag(TutorialFlag.Prologue))
			: BattleMainScene.IsTutorialPrologueState() || BattleMainScene.IsTutorialEpilogueState()
				? TutorialController.SendFinishFlag(TutorialController.GetInProgressFlag())
				: Observable.Return(Unit.Default);
		// 次のシーンがないのはチュートリアルのエピローグ、チュートリアルの続きへ
		finish.Subscribe(_ =>
		{
			if (mContext.CallChangeScene != null)
			{
				mContext.CallChangeScene();
			}
			else
			{
				TutorialController.SendToInProgressScene();
			}
		}, SceneManager.ErrorHandler);
	}

	GameObject IScene.gameObject
	{
		get { return gameObject; }
	}
}
