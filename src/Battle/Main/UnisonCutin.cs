/*
 * Fills the unison cut-in slots with the characters currently on the field.
 */
using UnityEngine;

namespace Battle.Main
{
	/// <summary>
	/// スキルチェイン（ユニゾン）のカットイン
	/// 場に出ているキャラクターの絵を並べて Amimator で再生する
	/// </summary>
	public class UnisonCutin : MonoBehaviour
	{
		[SerializeField]
		public Animator Amimator;

		/// <summary>配置場所ごとのキャラクター絵</summary>
		[SerializeField]
		public UITexture[] Images;

		/// <summary>
		/// 場に出ているキャラクターの絵に差し替える、空いている場所は消す
		/// </summary>
		public void UpdateImages()
		{
			var fieldInfo = BattleMainScene.Instance.FieldInfo;
			for (int i = 0; i < Images.Length; i++)
			{
				// FieldInfo may be shorter than Images or contain nulls; both cases leave that
				// slot empty.
				var player = (i < fieldInfo.Length) ? fieldInfo[i] : null;
				Images[i].mainTexture = (null != player) ? player.UnisonCutInImage : null;
				// Empty slots are hidden, not just cleared, so no stale picture stays visible.
				Images[i].enabled = (null != player);
			}
		}
	}
}
