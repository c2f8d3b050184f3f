using UnityEngine;
using UnityEngine.UI;

public class FramePerSecondsScript : MonoBehaviour
{

    public Text label;

    // Use this for initialization
    void Start()
    {
        label.text = string.Empty;
        // Refreshes every 2 seconds, starting at once.
        InvokeRepeating("CalculateFPS", 0, 2f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void CalculateFPS()
    {
			// Uses only the last frame's time, e.g. deltaTime 0.02 shows 50.
			label.text = (Mathf.RoundToInt(1.0f / Time.deltaTime)).ToString();
		}
}
