/*
 * Pairs a card row with its scene object so both can travel as one message argument.
 */
using UnityEngine;

public class CardRFMessageParameters
{
	public CardRFRow cardRF;
	public GameObject cardRFGameObject;
}
