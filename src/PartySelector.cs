/*
 * Builds a scrolling row of parties and reports the party the centering component settles on. Init
 * adds one child per party and one column per member, and the caller's applier fills each column.
 * The child-to-party map turns onCenter events back into parties. MoveLeft and MoveRight step from
 * the last centred party, and CenterOn goes to a given one.
 */
using Data.Player;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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
		mCentering = GetComponent<UICenterOnChild>();
		mCentering.onCenter += OnCenter;
	}

	private void OnCenter(GameObject centered)
	{
		if (!mPartyDict.ContainsKey(centered))
		{
			return;
		}
		Party party = mPartyDict[centered];
		// The callback fires only when the centred party changes. The sound is skipped while
		// currentParty is null, as after Init or CenterOn.
		if (currentParty != party)
		{
			if (currentParty != null)
			{
				SoundManager.Play(SoundID.SE_0005);
			}
			currentParty = party;
			this.onSelectParty?.Invoke(party);
		}
	}

	public void Init(IEnumerable<Party> parties, GameObject columnPrefab, Action<GameObject, Party, Card, int> applier)
	{
		mParties = Enumerable.ToList<Party>(parties);
		mPartyDict = new Dictionary<GameObject, Party>();
		PartyPrefab.SetActive(false);
		// Children are named from enumeration order, as Party_0 and Party_1; columns count from
		// Column_0 within each party.
		foreach (var item in Enumerable.Select<Party, Indexable<Party, int>>(parties, (Party value, int index) => new Indexable<Party, int>(value, index)))
		{
			GameObject partyObject = NGUITools.AddChild(gameObject, PartyPrefab);
			partyObject.SetActive(true);
			partyObject.name = $"Party_{item.index}";
			mPartyDict.Add(partyObject, item.value);
			foreach (var member in Enumerable.Select<Card, Indexable<Card, int>>(item.value.GetMembers(), (Card value, int index) => new Indexable<Card, int>(value, index)))
			{
				GameObject column = NGUITools.AddChild(partyObject, columnPrefab);
				column.name = $"Column_{member.index}";
				applier(column, item.value, member.value, member.index);
			}
			partyObject.GetComponent<UIGrid>().Reposition();
		}
		GetComponent<UIGrid>().Reposition();
	}

	public void CenterOn(Party party)
	{
		GameObject key = Enumerable.SingleOrDefault<KeyValuePair<GameObject, Party>>(mPartyDict, (KeyValuePair<GameObject, Party> x) => x.Value == party).Key;
		if (key != null)
		{
			// Clearing currentParty lets the next OnCenter for this party fire onSelectParty again
			// without a sound. The spring strength is raised only for this call, then restored.
			currentParty = null;
			float springStrength = mCentering.springStrength;
			mCentering.springStrength = float.MaxValue;
			mCentering.CenterOn(key.transform);
			mCentering.springStrength = springStrength;
		}
	}

	public void MoveLeft()
	{
		// With no current party, IndexOf gives -1, so MoveLeft does nothing and MoveRight goes to
		// index 0. With three parties and the third current, index 3 is out of range.
		int index = mParties.IndexOf(currentParty) - 1;
		if (index >= 0)
		{
			GameObject key = Enumerable.SingleOrDefault<KeyValuePair<GameObject, Party>>(mPartyDict, (KeyValuePair<GameObject, Party> x) => x.Value == mParties[index]).Key;
			if (key != null)
			{
				SoundManager.Play(SoundID.SE_0002);
				mCentering.CenterOn(key.transform);
			}
		}
	}

	public void MoveRight()
	{
		int index = mParties.IndexOf(currentParty) + 1;
		if (index < mParties.Count)
		{
			GameObject key = Enumerable.SingleOrDefault<KeyValuePair<GameObject, Party>>(mPartyDict, (KeyValuePair<GameObject, Party> x) => x.Value == mParties[index]).Key;
			if (key != null)
			{
				SoundManager.Play(SoundID.SE_0002);
				mCentering.CenterOn(key.transform);
			}
		}
	}
}
