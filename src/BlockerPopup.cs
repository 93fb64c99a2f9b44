/*
 * Empty Popup subclass with no behavior of its own.
 */
using UnityEngine;

public class BlockerPopup : Popup 
{
}
