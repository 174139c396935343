/// <summary>
/// マスターデータの定数
/// </summary>
namespace Data.Gen.Constants
{
}
