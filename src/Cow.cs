/*
 * Subclass of BaseObject with no members; all behaviour comes from BaseObject.
 */
using UnityEngine;

public class Cow : BaseObject {
}
