/*
 * Plain data holder for a product's ID, title and display-formatted price text.
 */
using UnityEngine;
using UniRx;

public class IAPProduct
{
    public string ProductID;    // 商品ID
    public string Name;         // タイトル
    public string Price;        // 表示価格。表示用に整形されている。
}
