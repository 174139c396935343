/*
 * Holds inspector references to the icon, labels and get flag of one prize entry.
 */
using UnityEngine;

public class GashaPrizeListNode : MonoBehaviour
{
	public CharacterCardIcon Icon;
	public UILabel Alias;
	public UILabel Name;
	
	public UILabel LeaderSkill;
	public UILabel SkillName;
	public UILabel SkillText;
	public UILabel Bonus;
	
	public GameObject GetFlag;
}
