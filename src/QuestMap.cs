using UnityEngine;

public class QuestMap : MonoBehaviour
{
	[System.Serializable]
	public struct PartsInfo
	{
		public string spriteName;
		public Color color;
	}
	
	/// <summary>
	/// Ordered along the route; each adjacent pair gets a connecting line.
	/// </summary>
	[SerializeField] QuestMapParts[] Parts = null;
	public QuestMapParts[] parts {get{return Parts;}}
	
	[SerializeField] int LineBaseDepth = 200;
	[SerializeField] string LineBaseName = "Line";
	[SerializeField] GameObject LinePrefab = null;
	[SerializeField] Color LineGray;
	[SerializeField] PartsInfo Close = new PartsInfo();
	
	/// <summary>
	/// Filled in Awake, index-aligned with parts; SetOpenQuestNumber relies on it.
	/// </summary>
	UIButton[] mMapPartsButtons = null;
	
	/// <summary>
	/// Locks every part from index number up: with 4 parts and number 2, parts 2 and 3 get the
	/// Close look and disabled buttons.
	/// </summary>
	public void SetOpenQuestNumber(int number)
	{
		gameObject.SetActive(true);
		
		for(int i = 0; i < parts.Length; ++i)
		{
			if(i >= number)
			{
				parts[i].SetInitColor(Close.spriteName, Close.color);
				mMapPartsButtons[i].isEnabled = false;
			}
		}
		
		// Builds parts.Length - 1 lines, line i-1 joining parts i-1 and i, gray when it leads into
		// a locked part.
		for(int i = 1; i < parts.Length; ++i)
		{
			int prevIndex = i-1;
			
			GameObject lineObj = (GameObject)Instantiate(LinePrefab);
			lineObj.name = LineBaseName + prevIndex;
			lineObj.transform.parent = transform;
			lineObj.transform.localScale = Vector3.one;
			
			QuestMapLine line = lineObj.GetComponent<QuestMapLine>();
			line.SetLine(
				parts[prevIndex].transform.localPosition,
				parts[i].transform.localPosition
				);
			
			UIBasicSprite lineSprite = lineObj.GetComponent<UIBasicSprite>();
			if(i >= number)
			{
				lineSprite.color = LineGray;
			}
			
			// The default base gives depths 200, 201, 202 in route order.
			lineSprite.depth = LineBaseDepth + prevIndex;
		}
	}
	
	void Awake()
	{
		mMapPartsButtons = new UIButton[parts.Length];
		for(int i = 0; i < parts.Length; ++i)
		{
			mMapPartsButtons[i] = parts[i].GetComponentInChildren<UIButton>();
		}
	}
	
	void Start()
	{
		// Stays hidden until SetOpenQuestNumber activates it.
		gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// One sprite serves every button state, so pressing shows no change; the background takes the
	/// tint.
	/// </summary>
	void SetSpriteName(UIButton button, UISprite background, PartsInfo partsInfo)
	{
		button.normalSprite = partsInfo.spriteName;
		button.hoverSprite = partsInfo.spriteName;
		button.pressedSprite = partsInfo.spriteName;
		button.disabledSprite = partsInfo.spriteName;
		background.color = partsInfo.color;
	}
}
