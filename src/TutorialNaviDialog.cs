/*
 * Holds the widgets that TutorialController fills in, and destroys the dialog on Close.
 */
using UnityEngine;

public class TutorialNaviDialog : MonoBehaviour {
    public UIWidget Shinoa;
    public UIWidget Guren;
    public UILabel Text;
    public UIWidget Lock;

    // 画面のタップで閉じる(プレハブのボタンが呼ぶ)
    public void Close()
    {
        Destroy(gameObject);
    }
}
