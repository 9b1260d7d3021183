/*
 * Apple purchase provider adding nothing to the InAppPurchaseProvider base.
 */
using UnityEngine;
using OnePF;

public class InAppPurchaseApple : InAppPurchaseProvider 
{
}
