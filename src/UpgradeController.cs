/*
 * Runs a store screen of upgrade purchases beside a rotating promo banner. Awake finds five banner
 * images, five carousel objects and five price and button labels by child names. Every tenth
 * frame, the item prices and button labels are refreshed from InAppPurchaser and GameSettings.
 * OnEnable resets all slots and starts RotateBanner, which every five seconds replaces one slot's
 * carousel object with its banner and fades that banner in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeController : MonoBehaviour {
    private GameObject [] mBanners;
    private GameObject [] mCarousel;
    private Text [] mBuyTextArray;
    private Text [] mItemCostArray;
    /// <summary>
    /// Frame counter that throttles the button refresh in Update.
    /// </summary>
    private int mFrameCount = 0;
    private int mNumCarouselItems = 5;
    public static string PurchasedStr = "ENABLED";
    public static string BuyStr = "BUY";
    
    // Use this for initialization

    //We need 5 items to handle the special case of selling more than 4 items at a time.
    void Awake () {
        GameObject parent = Utils.GetChildGameObject (this.gameObject, "PromoBanner");
        mBanners = new GameObject [mNumCarouselItems];
        mCarousel = new GameObject[mNumCarouselItems];
        mItemCostArray = new Text [mNumCarouselItems];
        mBuyTextArray = new Text [mNumCarouselItems];

        // The names are 1-based while the arrays are 0-based: i = 1 finds "Image1" and "Outer1",
        // stored at index 0.
        for(int i = 1; i <= mNumCarouselItems; i++){
            string path = "Image" + i.ToString ("D") ;
            mBanners [i-1] = Utils.GetChildGameObject (parent, path);

            path = "Outer" + i.ToString ("D");
            GameObject outer = Utils.GetChildGameObject (parent, path);
            mCarousel [i-1] = Utils.GetChildGameObject (outer, "Inner");
        }

        for(int i = 1; i <= mNumCarouselItems; i++){
            string path = "Upgrade" + i.ToString ("D");
            // parent is reused here: it becomes Upgrade{i}, then its UpgradeButton child.
            parent =  Utils.GetChildGameObject (this.gameObject, path);
            mItemCostArray[i-1] = Utils.GetChildTextObject (parent, "UpgradePrice");
            parent = Utils.GetChildGameObject (parent, "UpgradeButton");
            mBuyTextArray [i-1] = Utils.GetChildTextObject (parent, "Text");
        }
    }
    // Update is called once per frame
    void Update () {
		mFrameCount++;
        // The refresh runs on frames 10, 20, 30 and so on, about six times a second at 60 fps.
        if (mFrameCount % 10 != 0)
            return;
        UpdateBuyButtons ();
    }

    /// <summary>
    /// i indexes InAppPurchaser.IAP_Items. Products already owned return early, and nothing happens
    /// when no purchaser instance exists.
    /// </summary>
    public void BuyNonConsumable(int i){
        if(GameSettings.IsProductPurchased (InAppPurchaser.IAP_Items [i]))
            return;

        if (InAppPurchaser.inst != null) {
            InAppPurchaser.inst.BuyProductID (InAppPurchaser.IAP_Items [i]);
        }
    }

    void UpdateBuyButtons(){
        for (int i = 0; i < InAppPurchaser.IAP_Items.Length; i++) { 
            // "NA" is shown when there is no purchaser instance to ask for a price.
            string costString = "NA";
            if (InAppPurchaser.inst != null) {
                costString = InAppPurchaser.inst.GetProductCost (InAppPurchaser.IAP_Items [i]);
            }
            mItemCostArray [i].text = costString;
            if (GameSettings.IsProductPurchased (InAppPurchaser.IAP_Items [i])) {
                UpdatePurchaseText (mBuyTextArray [i], true);
            } else {
                UpdatePurchaseText (mBuyTextArray [i], false);
            }
        }
    }

    void UpdatePurchaseText(Text t, bool purchased){
        if (purchased) {
            t.text = PurchasedStr;
            // The longer ENABLED label gets a smaller font than BUY.
            t.fontSize = 23;
        } else {
            t.text = BuyStr;
            t.fontSize = 36;
        }
    }

    void OnEnable(){
        // Every slot starts on its carousel object, with its banner hidden.
        for (int i = 0; i < mNumCarouselItems; i++) {
            mBanners [i].SetActive (false);
            mCarousel [i].SetActive (true);
        }
        StartCoroutine (RotateBanner ());
    }

    IEnumerator RotateBanner(){
        int curr = 0;
        int prev=0;
        while (true) {
            // On the first pass prev and curr are both 0, so slot 0 is reset and then switched
            // straight to its banner.
            mBanners [prev].SetActive (false);
            mCarousel [prev].SetActive (true);

            mBanners [curr].SetActive (true);
            mCarousel[curr].SetActive (false);

            StartCoroutine (FadeIn (curr));

            prev = curr;
            curr++;
            // Slots cycle 0 to 4 and back to 0, so a full loop takes 25 seconds.
            if (curr == mNumCarouselItems)
                curr = 0;
            yield return new WaitForSeconds (5f);
        }
    }

    IEnumerator FadeIn(int curr){
        Image currImg = mBanners [curr].GetComponent<Image> ();
        for (int i = 1; i < 11; i++) {
            Color c = currImg.color;
            // Alpha rises 0.1, 0.2, up to 1.0, one step every 0.1 s, so it is fully opaque about a
            // second after the swap, well within the 5-second rotation.
            c.a = 0.1f * i;
            currImg.color = c;
            yield return new WaitForSeconds (0.1f);
        }
    }

}
