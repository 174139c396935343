using UnityEngine;

namespace Battle.Main
{
	/// <summary>敵オブジェクトの情報を保持するクラス</summary>
	public class EnemyStandingPositionObject : MonoBehaviour
	{
	}
}
