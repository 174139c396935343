/*
 * Shows the cards drawn from a gasha: Init lists each card's master name as a label in the grid,
 * taken from the context's draw list. The back button returns to the gasha top centered on the
 * same gasha id.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ガシャで引いたカードの一覧
/// 戻るで引いたガシャのガシャトップへ
/// </summary>
public class GashaGetCardListScene : MonoBehaviour, IScene, IScene<GashaGetCardListSceneContext>
{
	/// <summary>
	/// The explicit property gives IScene this component's GameObject.
	/// </summary>
	GameObject IScene.gameObject { get { return base.gameObject; } }

	public UIGrid CardList;

	GashaGetCardListSceneContext mContext;

	public void SetContext(GashaGetCardListSceneContext context)
	{
		mContext = context;
	}

	public IEnumerator Init()
	{
		CommonUI.Instance.Header.gameObject.SetActive(true);
		CommonUI.Instance.Footer.gameObject.SetActive(true);
		foreach (var card in mContext.getList)
		{
			NGUITools.AddChild<UILabel>(CardList.gameObject).text = MasterData.GetCard(card.card_id).mci_name;
		}
		CardList.Reposition();
		CommonUI.BackButton.AddCallback(() => SceneManager.ChangeScene("GashaScene", new GashaSceneContext { gashaID = mContext.gashaID }));
		yield break;
	}

	public IEnumerator Unload()
	{
		yield break;
	}

	public IEnumerator Dispose()
	{
		yield break;
	}
}
