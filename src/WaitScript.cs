/*
 * Component holding one public boolean flag, waitStatus, with no behaviour.
 */
using UnityEngine;

public class WaitScript : MonoBehaviour
{
	public bool waitStatus;

}
