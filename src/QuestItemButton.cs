/*
 * Toggles an item slot. When active, it shows Item and uses FrameSpriteName from FrameAtlas for
 * every button state; when inactive, it restores the sprite and atlas captured in Awake. Taps,
 * long clicks and long releases arrive as messages whose names match QuestLongPress's defaults. A
 * tap on an active button deactivates it and reports the release to receiveGameObject. A tap on an
 * inactive one only sends the add request with this object, and activation comes through OnDoping
 * or SetActive.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class QuestItemButton : MonoBehaviour
{
    public bool isActive { get { return mIsActive; } }
    public GameObject item { get { return Item; } }

    public void SetActive(bool isActive)
    {
        mIsActive = isActive;
        Item.SetActive(isActive);
        if (isActive) {
            mSprite.spriteName = FrameSpriteName;
            mSprite.atlas = FrameAtlas;
            mButton.normalSprite = FrameSpriteName;
            mButton.disabledSprite = FrameSpriteName;
            mButton.pressedSprite = FrameSpriteName;
            mButton.hoverSprite = FrameSpriteName;
        }
        else {
            mSprite.spriteName = mDefaultSpriteName;
            mSprite.atlas = mDefaultAltas;
            mButton.normalSprite = mDefaultSpriteName;
            mButton.disabledSprite = mDefaultSpriteName;
            mButton.pressedSprite = mDefaultSpriteName;
            mButton.hoverSprite = mDefaultSpriteName;
        }
    }

    private void Awake()
    {
        mSprite = GetComponent<UISprite>();
        mButton = GetComponent<UIButton>();
        // The original atlas and sprite name are captured before any SetActive call, so
        // deactivation can restore them.
        mDefaultAltas = mSprite.atlas;
        mDefaultSpriteName = mSprite.spriteName;
    }

    private void OnNormalTap()
    {
        if (mIsActive) {
            SetActive(false);
            receiveGameObject.SendMessage(OnReleaseItemFunction);
        }
        else {
            // Sends this button's GameObject as the argument and leaves mIsActive unchanged.
            receiveGameObject.SendMessage(OnAddItemFunction, gameObject);
        }
    }

    private void OnDoping()
    {
        SetActive(true);
    }

    void OnLongClick()
    {
        SoundManager.Play(SoundID.SE_0004);
        // Opens a caption and message dialog that OnLongRelease closes through the stored
        // mMessageDialog.
        mMessageDialog = CommonUI.OpenDialog
            (MessageDialogPrefab).GetComponent<MessageDialog>();
        mMessageDialog.SetMessage(Caption, Message);
    }

    private void OnLongRelease()
    {
        SoundManager.Play(SoundID.SE_0003);
        mMessageDialog.Close();
    }

    [SerializeField] string Caption;
    [MultilineAttribute]
    [SerializeField] string Message;

    [SerializeField] string OnAddItemFunction	   = "OnAddDoping";
    [SerializeField] string OnReleaseItemFunction  = "OnReleaseDoping";

    [SerializeField]
    private GameObject receiveGameObject;
    [SerializeField]
    private GameObject Item;
    [SerializeField]
    private GameObject MessageDialogPrefab;
    [SerializeField]
    private UIAtlas FrameAtlas;
    [SerializeField]
    private string FrameSpriteName;

    private bool mIsActive;
    private MessageDialog mMessageDialog;
    private UISprite mSprite;
    private UIButton mButton;
    private UIAtlas mDefaultAltas;
    private string mDefaultSpriteName;
}
