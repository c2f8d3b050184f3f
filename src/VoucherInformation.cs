using UnityEngine;
using UnityEngine.UI;

public class VoucherInformation : MonoBehaviour,IAnimatorEventListener  {

    public Text lblName;
    public Text lblSurname;
    public Text lblPlate;
    public Text lblIdVoucher;

    public void AnimatorChangeCallback(int index)
    {
        EVVIVIAVoucher vehicle=ServicesManager.instance.evviviaMobileVoucher;
        if (vehicle != null&&vehicle.IdVoucher!=null)
        {
            lblName.text = vehicle.Name.Value;
            lblSurname.text = vehicle.Surname.Value;
            lblPlate.text = vehicle.Plate.Value;
            lblIdVoucher.text = vehicle.IdVoucher.Value;
        }
    }


}
