/*
 * Dialog shown when the player holds more cards than their capacity, offering to expand the box,
 * limit-break or sell.
 */
using UnityEngine;
using System;

public class QuestCharacterOverDialog : MonoBehaviour
{
	[SerializeField]
	private UILabel text;
	
	private Transform mTarget;
	
	public void Init(Transform target)
	{
		mTarget = target;
		
		int count = PlayerData.Card.Count - PlayerData.Status.CardCapacity;
		
		// The label's literal $count token is replaced with the overflow; e.g. 105 cards with
		// capacity 100 shows 5.
		text.text = System.Text.RegularExpressions.Regex.Replace(text.text, @"\$count", count.ToString());
	}
	
	public void OnClickExpand()
	{
		SoundManager.Play (SoundID.SE_0002);
		// Only the back callback closes this dialog, and the target's root is passed to the
		// expansion scene.
		CharacterBoxExpansionScene.Open(
			() => {
				//戻る処理
				Destroy(gameObject);
			},
			()=> {
				//描画終了後処理
			},mTarget.root
		);
	}
	
	public void OnClickLimitBreak()
	{
		SoundManager.Play (SoundID.SE_0002);
		// The dialog is destroyed before the scene change.
		Destroy(gameObject);
		SceneManager.ChangeScene<LimitBreakSelectBaseSceneContext>("LimitBreakSelectBaseScene", new LimitBreakSelectBaseSceneContext(), false);
	}
	
	public void OnClickSell()
	{
		SoundManager.Play (SoundID.SE_0002);
		Destroy(gameObject);
		SceneManager.ChangeScene<CharacterSellSceneContext>("CharacterSellScene", new CharacterSellSceneContext(), false);
	}
}
