/*
 * Exposes a write-only message property that sets the text of its UILabel.
 */
using UnityEngine;

public class QuestItemDialog : MonoBehaviour
{

    public string message { set { Message.text = value; } }

    [SerializeField]
    private UILabel Message;
}
