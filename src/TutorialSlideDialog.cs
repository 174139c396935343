/*
 * Builds a paged slide show from an array of textures. StartSlideShow clones one slide and one
 * indicator dot per texture from the hidden prefabs, lays them out and hooks up the centering and
 * button handlers. OnSlideScroll tracks which slide is centered, moves the highlighted dot and
 * switches the button label on the last page. OnTapNextButton moves to the next slide, or hides
 * the dialog on the last one. Both handlers are attached only by StartSlideShow, which also
 * creates the lists they index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TutorialSlideDialog : MonoBehaviour
{
	public UITexture SlidePrefab;
	public UISprite DotPrefab;
	public UICenterOnChild SlideContainer;
	public UIGrid DotContainer;
	public UIButton NextButton;
	public UILabel ButtonLabel;
	public global::SlideViewer.SlideViewer SlideViewer;

	List<UITexture> slideTextures;
	List<UISprite> dotSprites;

	int currentPage;

	static readonly string activeDotSpriteName = "banner_point_select";
	static readonly string inactiveDotSpriteName = "banner_point";

	public void StartSlideShow(Texture[] textures)
	{
		// Null or empty input returns before any state is reset, so an earlier show stays as it
		// was.
		if (textures == null || textures.Length <= 0) { return; }

		slideTextures = new List<UITexture>();
		dotSprites = new List<UISprite>();
		currentPage = 0;

		// The prefabs themselves stay hidden; only the clones made below are shown.
		SlidePrefab.gameObject.SetActive(false);
		DotPrefab.gameObject.SetActive(false);

		foreach (int i in Enumerable.Range(0, textures.Length))
		{
			var texture = textures[i];
			var slide = NGUITools.AddChild(SlideContainer.gameObject, SlidePrefab.gameObject).GetComponent<UITexture>();
			var dot = NGUITools.AddChild(DotContainer.gameObject, DotPrefab.gameObject).GetComponent<UISprite>();
			slide.gameObject.SetActive(true);
			dot.gameObject.SetActive(true);

			slideTextures.Add(slide);
			dotSprites.Add(dot);

			slide.name = string.Format("Texture_{0}", i);
			dot.name = string.Format("Dot_{0}", i);

			slide.mainTexture = texture;
			dot.spriteName = inactiveDotSpriteName;
		}
		SlideContainer.GetComponent<UIGrid>().Reposition();
		DotContainer.Reposition();
		// Page 0 starts highlighted; every later highlight change goes through OnSlideScroll.
		dotSprites[currentPage].spriteName = activeDotSpriteName;

		SlideContainer.onCenter = OnSlideScroll;
		EventDelegate.Set(NextButton.onClick, OnTapNextButton);
	}

	void OnSlideScroll(GameObject centered)
	{
		var centerdPage = slideTextures.FindIndex(x => x.gameObject == centered);
		// Ignores objects that are not slides and re-centering on the same page. For example,
		// moving from page 1 to page 2 of 3 clears dot 1, lights dot 2 and sets the final-page
		// label.
		if (centerdPage < 0 || currentPage == centerdPage) { return; }

		var prevPage = currentPage;
		currentPage = centerdPage;

		dotSprites[prevPage].spriteName = inactiveDotSpriteName;
		dotSprites[currentPage].spriteName = activeDotSpriteName;

		if (currentPage == slideTextures.Count - 1) {
			ButtonLabel.text = "閉じる";
		}
		else {
			ButtonLabel.text = "次へ";
		}
	}

	void OnTapNextButton()
	{
		SoundManager.Play(SoundID.SE_0002);

		if (currentPage == slideTextures.Count - 1)
		{
			gameObject.SetActive(false);
		}
		else
		{
			// currentPage is not changed here; it is updated when the container reports the newly
			// centered slide through onCenter.
			SlideContainer.CenterOn(slideTextures[currentPage + 1].transform);
		}
	}
}
