/*
 * Each animator change callback disables the button while the current mobile voucher is offline;
 * with no voucher loaded the button is left as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtAbortScript : MonoBehaviour, IAnimatorEventListener
{
    public Button button;

    public void AnimatorChangeCallback(int index)
    {
        if (ServicesManager.instance.evviviaMobileVoucher != null)
        {
            bool isOffline = ServicesManager.instance.evviviaMobileVoucher.isOffline;
            button.interactable = !isOffline;
        }
    }
}
