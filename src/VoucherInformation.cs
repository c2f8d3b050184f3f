/*
 * When the animator listener callback fires, copies name, surname, plate and voucher id from the
 * service manager's current voucher into four labels. The index argument is not used.
 */
using UnityEngine;
using UnityEngine.UI;

public class VoucherInformation : MonoBehaviour,IAnimatorEventListener  {

    public Text lblName;
    public Text lblSurname;
    public Text lblPlate;
    public Text lblIdVoucher;

    public void AnimatorChangeCallback(int index)
    {
        EVVIVIAVoucher voucher=ServicesManager.instance.evviviaMobileVoucher;
        // With no voucher or no id, the labels keep whatever text they already had.
        if (voucher != null&&voucher.IdVoucher!=null)
        {
            lblName.text = voucher.Name.Value;
            lblSurname.text = voucher.Surname.Value;
            lblPlate.text = voucher.Plate.Value;
            lblIdVoucher.text = voucher.IdVoucher.Value;
        }
    }


}
