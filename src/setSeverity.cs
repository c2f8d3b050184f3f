using UnityEngine;

public class setSeverity : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void changeSeverity()
    {
        // Walks up three parents to reach the popup root; the row's tag ("Low", "Medium" or
        // "High") becomes the severity, so changing the hierarchy depth breaks the lookup.
        this.transform.parent.parent.parent.GetComponentInChildren<TargetDamageInformation>().severity = this.tag.ToString();
    }
}
