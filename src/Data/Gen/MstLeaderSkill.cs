namespace Data.Gen
{
	/// <summary>
	/// リーダースキルのテーブル
	/// </summary>
	public class MstLeaderSkill : GenData
	{
		public MstLeaderSkill ()
		{
		}
		
		public override string Id {
			get {
				// The numeric id is used as the text key, so id 5 is stored under "5".
				return this.mls_id.ToString ();
			}
		}

		    /// <summary>
		    /// リーダースキルのID
		    /// </summary>
		    public uint mls_id { get; set; }

		    /// <summary>
		    /// スキルの名前
		    /// </summary>
		    public string mls_name { get;set; }

		    /// <summary>
		    /// スキル説明
		    /// </summary>
		    public string mls_text { get;set; }

		    /// <summary>
		    /// 効果属性
		    /// </summary>
		    public uint mls_skill_attributeid { get;set; }

		    /// <summary>
		    /// 発動効果1
		    /// </summary>
		    public uint mls_effect1 { get;set; }

		    /// <summary>
		    /// 発動効果1パラメータ
		    /// </summary>
		    public int mls_effect1_param { get;set; }

		    /// <summary>
		    /// 発動条件1
		    /// </summary>
		    public uint mls_cond1 { get;set; }

		    /// <summary>
		    /// 発動条件1パラメータ
		    /// </summary>
		    public int mls_cond1_param { get;set; }

		    /// <summary>
		    /// 発動効果2
		    /// </summary>
		    public uint mls_effect2 { get;set; }

		    /// <summary>
		    /// 発動効果2パラメータ
		    /// </summary>
		    public int mls_effect2_param { get;set; }

		    /// <summary>
		    /// 発動条件2
		    /// </summary>
		    public uint mls_cond2 { get;set; }

		    /// <summary>
		    /// 発動条件2パラメータ
		    /// </summary>
		    public int mls_cond2_param { get;set; }

		    /// <summary>
		    /// 発動効果3
		    /// </summary>
		    public uint mls_effect3 { get;set; }

		    /// <summary>
		    /// 発動効果3パラメータ
		    /// </summary>
		    public int mls_effect3_param { get;set; }

		    /// <summary>
		    /// 発動条件3
		    /// </summary>
		    public uint mls_cond3 { get;set; }

		    /// <summary>
		    /// 発動条件3パラメータ
		    /// </summary>
		    public int mls_cond3_param { get;set; }
	}
}
