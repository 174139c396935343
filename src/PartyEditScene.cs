/*
 * Party editing screen: Init fills the party selector with the player's parties ordered by key and
 * makes each member column a card icon with its texture from the context's assets. It shows the
 * selected party's name and centers the context's party. Leaving while the party edit tutorial
 * step is in progress sends its finish flag, and Dispose frees the assets.
 */
using System.Collections;
using UniLinq;
using UniRx;
using UnityEngine;

/// <summary>
/// パーティ編成
/// パーティを並べて切り替える
/// </summary>
[RequireComponent(typeof(UIGrid), typeof(UICenterOnChild), typeof(PartySelector))]
public class PartyEditScene : MonoBehaviour, IScene, IScene<PartyEditSceneContext>
{
	public PlayerCardIcon MemberPrefab;
	public UILabel PartyName;

	PartyEditSceneContext mContext;

	void Awake()
	{
		// パーティごとにメンバーを並べる
		GetComponent<PartySelector>().PartyPrefab.AddComponent<UIGrid>();
	}

	public void SetContext(PartyEditSceneContext context)
	{
		mContext = context;
	}

	public IEnumerator Init()
	{
		var selector = GetComponent<PartySelector>();
		selector.onSelectParty = party => PartyName.text = party.Name;
		// An empty slot arrives as a null card and gets an icon without a texture.
		selector.Init(PlayerData.Party.OrderBy(x => x.Key).Select(x => x.Value), MemberPrefab.gameObject, (column, party, card, index) =>
			column.GetComponent<PlayerCardIcon>().Init(card, card != null ? mContext.assets.Get(card.GetInfo().GetIconPath()) as Texture : null, null));
		selector.CenterOn(mContext.party);

		CommonUI.Instance.Header.gameObject.SetActive(true);
		CommonUI.Instance.Footer.gameObject.SetActive(true);
		CommonUI.BackButton.AddCallback(() => SceneManager.ChangeScene("CharacterMenuScene"));
		yield break;
	}

	public IEnumerator Unload()
	{
		// チュートリアルのパーティ編成は、画面を離れたら済み
		if (TutorialController.GetInProgressFlag() == TutorialFlag.PartyEdit)
		{
			yield return TutorialController.SendFinishFlag(TutorialFlag.PartyEdit).ToLazyTask().Start();
		}
	}

	public IEnumerator Dispose()
	{
		mContext.assets.Dispose();
		yield break;
	}

	GameObject IScene.gameObject
	{
		get { return this.gameObject; }
	}
}
