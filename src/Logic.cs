/// <summary>
/// バトルの計算処理
/// </summary>
namespace Logic
{
}
