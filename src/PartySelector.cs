using Data.Player;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lays out one child per party and reports the party that the scroll view centres on.
/// </summary>
public class PartySelector : MonoBehaviour
{
	public GameObject PartyPrefab;

	public Action<Party> onSelectParty;

	private List<Party> mParties;

	private Dictionary<GameObject, Party> mPartyDict = new Dictionary<GameObject, Party>();

	private UICenterOnChild mCentering;

	private Party currentParty;

	private void Awake()
	{
		mCentering = ((Component)this).GetComponent<UICenterOnChild>();
		mCentering.onCenter = (UICenterOnChild.OnCenterCallback)Delegate.Combine(mCentering.onCenter, new UICenterOnChild.OnCenterCallback(OnCenter));
	}

	private void OnCenter(GameObject centered)
	{
		// Children not created by Init are ignored.
		if (!mPartyDict.ContainsKey(centered))
		{
			return;
		}
		Party party = mPartyDict[centered];
		if (currentParty != party)
		{
			// No sound plays the first time a party is selected, or after CenterOn has cleared the
			// current party.
			if (currentParty != null)
			{
				SoundManager.Play(SoundID.SE_0005);
			}
			currentParty = party;
			this.onSelectParty?.Invoke(party);
		}
	}

	/// <summary>
	/// Builds all party children again from a fresh map. Children made by an earlier call are not
	/// removed.
	/// </summary>
	public void Init(IEnumerable<Party> parties, GameObject columnPrefab, Action<GameObject, Party, Card, int> applier)
	{
		mParties = Enumerable.ToList<Party>(parties);
		mPartyDict = new Dictionary<GameObject, Party>();
		PartyPrefab.SetActive(false);
		foreach (var item in Enumerable.Select<Party, Indexable<Party, int>>(parties, (Party value, int index) => new Indexable<Party, int>(value, index)))
		{
			GameObject val = NGUITools.AddChild(((Component)this).gameObject, PartyPrefab);
			val.SetActive(true);
			((UnityEngine.Object)val).name = $"Party_{item.index}";
			mPartyDict.Add(val, item.value);
			foreach (var item2 in Enumerable.Select<Card, Indexable<Card, int>>(item.value.GetMembers(), (Card value, int index) => new Indexable<Card, int>(value, index)))
			{
				GameObject val2 = NGUITools.AddChild(val, columnPrefab);
				((UnityEngine.Object)val2).name = $"Column_{item2.index}";
				applier(val2, item.value, item2.value, item2.index);
			}
			// Each party's grid must be repositioned after its columns are added, before the outer
			// grid lays out the parties.
			val.GetComponent<UIGrid>().Reposition();
		}
		((Component)this).GetComponent<UIGrid>().Reposition();
	}

	public void CenterOn(Party party)
	{
		GameObject key = Enumerable.SingleOrDefault<KeyValuePair<GameObject, Party>>((IEnumerable<KeyValuePair<GameObject, Party>>)mPartyDict, (Func<KeyValuePair<GameObject, Party>, bool>)((KeyValuePair<GameObject, Party> x) => x.Value == party)).Key;
		if (!((UnityEngine.Object)key == (UnityEngine.Object)null))
		{
			// Clearing the current party makes the next centre callback report the party again,
			// even if it was already selected.
			currentParty = null;
			float springStrength = mCentering.springStrength;
			// Maximum spring strength makes the jump effectively instant, and the old strength is
			// put back afterwards.
			mCentering.springStrength = float.MaxValue;
			mCentering.CenterOn(key.transform);
			mCentering.springStrength = springStrength;
		}
	}

	public void MoveLeft()
	{
		// When no party is selected, IndexOf returns -1, so the index becomes -2 and nothing
		// moves.
		int num = mParties.IndexOf(currentParty) - 1;
		if (num >= 0)
		{
			GameObject key = Enumerable.SingleOrDefault<KeyValuePair<GameObject, Party>>((IEnumerable<KeyValuePair<GameObject, Party>>)mPartyDict, (Func<KeyValuePair<GameObject, Party>, bool>)((KeyValuePair<GameObject, Party> x) => x.Value == mParties[num])).Key;
			if (!((UnityEngine.Object)key == (UnityEngine.Object)null))
			{
				SoundManager.Play(SoundID.SE_0002);
				mCentering.CenterOn(key.transform);
			}
		}
	}

	public void MoveRight()
	{
		// When no party is selected, IndexOf returns -1 and this gives 0, so MoveRight goes to the
		// first party.
		int num = mParties.IndexOf(currentParty) + 1;
		if (num < mParties.Count)
		{
			GameObject key = Enumerable.SingleOrDefault<KeyValuePair<GameObject, Party>>((IEnumerable<KeyValuePair<GameObject, Party>>)mPartyDict, (Func<KeyValuePair<GameObject, Party>, bool>)((KeyValuePair<GameObject, Party> x) => x.Value == mParties[num])).Key;
			if (!((UnityEngine.Object)key == (UnityEngine.Object)null))
			{
				SoundManager.Play(SoundID.SE_0002);
				mCentering.CenterOn(key.transform);
			}
		}
	}
}
