/*
 * Pairs one SendOBUPosition.OBUItem with whether it is valid.
 */
using UnityEngine;


public class OBUValidationParameters 
{
	public SendOBUPosition.OBUItem item;
	public bool isValid;
}
