/*
 * Declares a board object type that adds nothing to BaseObject.
 */
using UnityEngine;

public class Bull : BaseObject {

}
