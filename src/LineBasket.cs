/*
 * Declares a BasketSpecial subtype that adds no members or behavior of its own.
 */
using UnityEngine;

public class LineBasket : BasketSpecial {

}
