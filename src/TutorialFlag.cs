using System;

/// <summary>
/// チュートリアルのフラグ
/// </summary>
[Serializable]
public enum TutorialFlag
{
	/// <summary>
	/// None is zero, so an unset field or default(TutorialFlag) reads as None.
	/// </summary>
	None = 0,				// 未知

	/// <summary>
	/// The numbers follow the tutorial's step order, and [Serializable] stores them, so keep
	/// existing values when adding steps.
	/// </summary>
	Download = 1,			// アセットバンドルのダウンロード
	RegisterName = 2,		// 主人公の名前入力
	Prologue = 3,			// プロローグ

	SelectQuest1 = 4,		// クエスト1の選択
	PrologueQuest1 = 5,		// クエスト1のプロローグ的なもの(ストーリー)
	BattleQuest1 = 6,		// クエスト1のバトル
	EpilogueQuest1 = 7,		// クエスト1のエピローグ的なもの(ストーリー)

	NavigateGasha = 8,		// ガシャ画面へ移動
	DrawGasha = 9,			// ガシャ画面でガシャを引く

	NavigatePartyEdit = 10,	// PT編成画面へ移動
	PartyEdit = 11,			// PT編成画面でPT編成

	SelectQuest2 = 12,		// クエスト2の選択
	PrologueQuest2 = 13,	// クエスト2のプロローグ
	BattleQuest2 = 14,		// クエスト2のバトル
	EpilogueQuest2 = 15,	// クエスト2のエピローグ

	NavigateMedalGasha = 16, // メダルガシャ画面へ移動
	DrawMedalGasha = 17,	// メダルガシャを引く

	EndComment = 18,		// 最後の一言

	/// <summary>
	/// Feature introduction slides are numbered after EndComment.
	/// </summary>
	SlideshowGrowth = 19,		// 機能紹介 成長
	SlideshowLimitBreak = 20,	// 機能紹介 限界突破
	SlideshowDefense = 21,		// 機能紹介 防衛隊
	SlideshowGrade = 22,		// 機能紹介 グレード
}
