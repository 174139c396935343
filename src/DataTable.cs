/// <summary>
/// バトルのデータテーブル
/// </summary>
namespace DataTable
{
}
