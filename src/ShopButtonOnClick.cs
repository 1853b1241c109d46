/*
 * Drives one icon entry in the shop. On enable it works out from UIManager.instance.User whether
 * the icon is owned and whether it is the active one, then sets the label, the coin or video
 * marker and the background to match. A click buys the icon with coins, hands a video unlock to
 * adController, or switches to an already owned icon. Each change path writes User, saves it,
 * sends it to NetworkManager, refreshes the main icon and calls RefleshList, which clears the
 * Active state on one other entry. OpenThisIcon grants and activates the icon without charging.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShopButtonOnClick : MonoBehaviour, IPointerClickHandler
{

    /// <summary>
    /// Coin price, shown on the label and subtracted from User.Cash on a coin purchase.
    /// </summary>
    public int Amount;
    public string Name;
    public Sprite Icon;

    /// <summary>
    /// Id that is matched against User.Icons and User.ActiveIcon.
    /// </summary>
    public int index;


    public Text AmauntText;
    public Text NameText;
    public Image Logo;
    public Image BuyBackground;

    public Color BuyedColor;
    public GameObject VideoIMG;
    public GameObject CoinIMG;

    /// <summary>
    /// Ownership and active flags that choose which branch OnEnable and OnPointerClick take.
    /// </summary>
    public bool buyed;
    public bool active;


    /// <summary>
    /// Stored as an int in User.iconType, so the active check needs both index and type to match.
    /// </summary>
    public UnlockType unlockType;

    void OnEnable() {

        NameText.text = Name;
        Logo.sprite = Icon;

        // OnEnable only ever sets buyed to true, so a value of true from earlier is kept.
        foreach (int anIndex in UIManager.instance.User.Icons)
        {
            if (anIndex == index)
            {
                buyed = true;
                break;
            }
        }
        if (UIManager.instance.User.ActiveIcon == index && UIManager.instance.User.iconType == (int)unlockType)
        {
            active = true; 
        }
        
      

        // For a video unlock the label is shown, but its text is not set here.
        if (!buyed)
        {
            if (unlockType == UnlockType.coinUnlock)
            {                
                AmauntText.text = Amount.ToString();
                (AmauntText.gameObject).SetActive(true);
                CoinIMG.SetActive(true);
                VideoIMG.SetActive(false);
            }

            if (unlockType == UnlockType.videoUnlock) {
                (AmauntText.gameObject).SetActive(true);
                CoinIMG.SetActive(false);
                VideoIMG.SetActive(true);

            }
        }

        if (buyed && !active)
        {
            AmauntText.text = "Use";
            (AmauntText.gameObject).SetActive(true);
            BuyBackground.color = BuyedColor;
            VideoIMG.SetActive(false);
            CoinIMG.SetActive(false);
          
        }

        if (buyed && active)
        {
            AmauntText.text = "Active";
            (AmauntText.gameObject).SetActive(true);
            BuyBackground.color = BuyedColor;
            VideoIMG.SetActive(false);
            CoinIMG.SetActive(false);
        }



    }

    /// <summary>
    /// Adds index to User.Icons without checking ownership or cash, and makes the icon active.
    /// </summary>
    public void OpenThisIcon() {
        
        UIManager.instance.User.Icons.Add(index);
        UIManager.instance.User.ActiveIcon = index;
        UIManager.instance.User.iconType = (int)unlockType;
        UIManager.instance.SaveUserINF();
        NetworkManager.instance.UpdateUserProps(UIManager.instance.User);
        buyed = true;
        active = true;        
        AmauntText.text = "Active";
        BuyBackground.color = BuyedColor;
        VideoIMG.SetActive(false);
        UIManager.instance.UpdateMainIcon();
        // Gives up the Active label of the entry that was active before.
        RefleshList();
    }

    /// <summary>
    /// The checks are separate ifs. After a coin purchase buyed and active are both true, so the
    /// later switch branch does not run.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // For example, with Cash 150 and Amount 100, Cash becomes 50 and the entry turns Active.
        // With Cash 80 this branch fails.
        if (!buyed && unlockType == UnlockType.coinUnlock && UIManager.instance.User.Cash >= Amount)
        {
            UIManager.instance.User.Icons.Add(index);
            UIManager.instance.User.ActiveIcon = index;
            UIManager.instance.User.iconType = (int)unlockType;
            UIManager.instance.User.Cash -= Amount;
            UIManager.instance.SetCoinVisual();
            UIManager.instance.SaveUserINF();
            NetworkManager.instance.UpdateUserProps(UIManager.instance.User);
            buyed = true;
            active = true;
            AmauntText.text = "Active";
            BuyBackground.color = BuyedColor;
            VideoIMG.SetActive(false);
            UIManager.instance.UpdateMainIcon();
            
            RefleshList();
        }
        else if (!buyed && unlockType == UnlockType.coinUnlock)
        {
            Debug.Log("need more coin");
            UIManager.instance.needMoreCoinPopUp.SetActive(true);

        }

        // Passes this entry to the ad controller. The state is not changed here.
        if (!buyed && unlockType == UnlockType.videoUnlock) {
            adController.current.ShowIncentivizedAdForUnlocukCharacter(this);
        }

        // Switches to an owned icon at no cost. User.Icons is left unchanged.
        if (buyed && !active)
        {
            UIManager.instance.User.ActiveIcon = index;
            UIManager.instance.User.iconType = (int)unlockType;
            UIManager.instance.SaveUserINF();
            NetworkManager.instance.UpdateUserProps(UIManager.instance.User);        
            active = true;            
            AmauntText.text = "Active";
            UIManager.instance.UpdateMainIcon();            
            RefleshList();
        }

      

    }

    /// <summary>
    /// Each child of CharacterLayout must contain a ShopButtonOnClick. The loop skips this entry's
    /// parent and stops after it resets the first other active entry.
    /// </summary>
    public void RefleshList()
    {
        foreach (Transform thing in UIManager.instance.CharacterLayout.transform)
        {
            if (thing.GetComponentInChildren<ShopButtonOnClick>().active && thing.gameObject != transform.parent.gameObject)
            {
                thing.GetComponentInChildren<ShopButtonOnClick>().active = false;
                thing.GetComponentInChildren<ShopButtonOnClick>().AmauntText.text = "Use";
                (thing.GetComponentInChildren<ShopButtonOnClick>().AmauntText.gameObject).SetActive(true);                
                break;
            }
        }
        // Makes sure this entry's own label stays visible after the loop.
        AmauntText.gameObject.SetActive(true);
        XpManager.instance.SetSkinItems();

    }


}
