/*
 * Masks ints by XOR with one random nonzero key per run, so that Unpack after Pack returns the
 * original value.
 */
using UnityEngine;

public static class Utils  {

    #region RandomXorCache
    static int RandomCachedVal {
        // Zero marks the key as not chosen yet. The int Range excludes its upper bound, so the key
        // is drawn once from 1 to int.MaxValue-1.
        get {
            if (_RandomCachedVal == 0)
                _RandomCachedVal = UnityEngine.Random.Range(1, int.MaxValue);
            return _RandomCachedVal;
        }
    }

    /// <summary>
    /// Returns a packed int val that can be safely used for rendering. So it doesnt appear obvious or static during Debugger
    /// being able to be unpacked later
    /// 
    /// Dont use this for anything other than rendering view values at runtime (hacks and likelyhood of sync issues)
    /// </summary>
    public static int Pack(this int val) {
        // XOR undoes itself: 5.Pack().Unpack() is 5, but only within the same run, because the key
        // is not stored.
        return val ^ RandomCachedVal;
    }

    /// <summary>
    /// Unpackes a int val packed by Pack()
    /// </summary>
    public static int Unpack(this int val) {
        return val ^ RandomCachedVal;
    }


    static int _RandomCachedVal = 0;
    #endregion

}
