/*
 * Shows one level-reward skin in the XP list with one of three buttons: unlock while locked, use
 * once reached, cancel while equipped. SetItemState derives the unlock level from index and
 * compares it with the shared user's level from XpManager. SetAsCancel equips the skin by writing
 * iconType and ActiveIcon into UIManager.instance.User, then saves it, sends it to NetworkManager,
 * and refreshes the lobby icon and the shop buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class XpSkinItem : MonoBehaviour
{
    public SkinItemState itemState;
    public UnlockType unlockType;
    public int index;

    [HideInInspector]
    public int levelId;

    public GameObject unlockObj;
    public GameObject useObj;
    public GameObject cancelObj;
    public Image skinImage;
    public Text levelToUnlockTxt;

    [HideInInspector]
    public Sprite Icon;

    void Awake()
    {
       
    }

    public void SetItemState()
    {
        // Cached so that UIManager can read the sprite as Icon.
        Icon = skinImage.sprite;
        // Index 0 unlocks at level 5 and index 2 at level 15. This matches UIManager's
        // xpCharacters[(after / 5) - 1].
        levelId = (index +1)*5;
        levelToUnlockTxt.text = "Level " + levelId.ToString();
        itemState = SkinItemState.unlock;
        
        if(levelId  <= XpManager.instance.GetLevelFromXp(UIManager.instance.User.xp))
        {
            itemState = SkinItemState.use;
        }
        
        // The equipped skin, whose index SetAsCancel stored as ActiveIcon, shows as cancel.
        if(itemState == SkinItemState.use && unlockType == (UnlockType)UIManager.instance.User.iconType && index == UIManager.instance.User.ActiveIcon)
        {
            itemState = SkinItemState.cancel;
        }


        SetItemVisual();
    }

    void SetItemVisual()
    {
        // Hiding all three first leaves exactly one visible for each known state.
        SetAllOff();
        switch (itemState)
        {
            case SkinItemState.unlock:
                unlockObj.SetActive(true);
                break;
            case SkinItemState.use:
                useObj.SetActive(true);
                break;
            case SkinItemState.cancel:
                cancelObj.SetActive(true);
                break;
            default:
                break;
        }
    }

    void SetAllOff()
    {
        unlockObj.SetActive(false);
        useObj.SetActive(false);
        cancelObj.SetActive(false);
    }

    public void SetAsUse()
    {
        itemState = SkinItemState.use;
        SetItemVisual();
    }

    public void SetAsCancel()
    {
        itemState = SkinItemState.cancel;
        SetItemVisual();
        UIManager.instance.User.iconType = (int)unlockType;
        UIManager.instance.User.ActiveIcon = index;
        // Adds the index to the owned list only once, with no duplicates.
        if (!UIManager.instance.User.Icons.Contains(index))
        {
            UIManager.instance.User.Icons.Add(index);
        }
        UIManager.instance.SaveUserINF();
        // XpManager is told which index is now equipped.
        XpManager.instance.SetActiveToCancel(index);
        NetworkManager.instance.UpdateUserProps(UIManager.instance.User);
        UIManager.instance.UpdateMainIcon();
        UIManager.instance.DeActiveAllPremiums();
       

    }
}
