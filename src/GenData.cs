using System;

/// <summary>
/// 生成元クラスデータ
/// </summary>
public abstract class GenData
{
	/// <summary>
	/// 抽象クラスなのでコンストラクタは外部からインスタンス生成できないように設定
	/// </summary>
	protected GenData()
	{
	}

	/// <summary>
	/// 抽象プロパティ
	/// </summary>
	public abstract String Id { get; }

	/// <summary>
	/// オーバーライド
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		// Prints the base type name followed by each property as name=value, separated by commas,
		// inside braces.
		return string.Format ("{0}{{{1}}}", base.ToString (), this.ToStringProperties<GenData>(",", "{0}={1}"));
	}
}
