/*
 * Integer layer values for customer parts, with the body alone below zero.
 */
using UnityEngine;

public enum CustomerSortOrder
{
    /// <summary>
    /// Negative, so the body draws beneath any part left at order zero.
    /// </summary>
    CustomerBody = -5,

    Check = 2,

    HandFood = 4,

    CustomerHand = 5,

    PayFrame = 6,

    OrderFrame = 7,
    Combo = 8
}
