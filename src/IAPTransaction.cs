/*
 * Plain data holder for one purchase record; unlike IAPProduct, Price here is an integer.
 */
using UnityEngine;
using UniRx;

public class IAPTransaction
{
    public string ProductID;          // 商品ID
    public string Receipt;           // レシートをbase64に変換したデータ。サーバーから、iTunesへの認証に用いる。
    public string Signature;
    public string TransactionID;
    public string Title;
    public int Price;
}
