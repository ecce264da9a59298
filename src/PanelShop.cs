/*
 * Show writes each pack's acorn count into its label and, on first open, starts Unity IAP with the
 * three consumable product ids. OnInitialized stores the controller the buy buttons need, so until
 * then, or when initialization has failed, a buy only toasts. The store calls ProcessPurchase for
 * a paid product, and the product id's place in productIds picks the acorn amount from packDotory.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// The acorn (dotory) shop: packs sold through Unity IAP. A paid pack adds its acorns; a failed
/// purchase only toasts.
/// </summary>
public class PanelShop : MonoBehaviour, IStoreListener
{
    [SerializeField]
    private Text[] txtPacks;

    /// <summary>
    /// productIds and packDotory are matched by position, and txtPacks must not be longer than
    /// packDotory.
    /// </summary>
    string[] productIds = { "dotory_10", "dotory_50", "dotory_120" };
    int[] packDotory = { 10, 50, 120 };

    IStoreController controller;
    DelegateParam0 closeCB;

    public void Show(DelegateParam0 cb)
    {
        closeCB = cb;
        gameObject.SetActive(true);

        for (int i = 0; i < txtPacks.Length; i++)
        {
            txtPacks[i].text = "+ " + packDotory[i];
        }

        if (controller == null)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string id in productIds)
            {
                builder.AddProduct(id, ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }
    }

    public void OnClickBuy(int index)
    {
        if (controller == null)
        {
            Global.Instance.CallToast(UserData.GetString(E_STRING.STR_PURCHASE_FAILED));
            return;
        }
        controller.InitiatePurchase(productIds[index]);
    }

    public void OnClickClose()
    {
        gameObject.SetActive(false);
        if (closeCB != null)
        {
            // The callback is cleared before it is called, so a second close, or one made from
            // inside the callback, does not call it again.
            DelegateParam0 cb = closeCB;
            closeCB = null;
            cb();
        }
    }

    public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
    {
        controller = storeController;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed : " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        int index = System.Array.IndexOf(productIds, e.purchasedProduct.definition.id);
        if (index >= 0)
        {
            UserData.dotory = UserData.dotory.AddEncInt(packDotory[index]);
            UserData.SaveDotory();
            Sound.Instance.play(SoundName.SOUND_ITEMoptain);
            Global.Instance.CallToast("+ " + packDotory[index]);
        }
        // Returning Complete tells the store the purchase is finished; an unknown id adds nothing
        // but is still completed.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("OnPurchaseFailed : " + product.definition.id + "," + reason);
        Global.Instance.CallToast(UserData.GetString(E_STRING.STR_PURCHASE_FAILED));
    }
}
