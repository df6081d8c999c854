/*
 * Serializable integer range that exposes its ends and width, plus random draws that either
 * include or exclude the upper end.
 */
using System;
using UnityEngine;

[Serializable]
public class BetweenInt {
    [SerializeField]
    private int from;
    [SerializeField]
    private int to;

    public BetweenInt() { }

    public BetweenInt(int from, int to) {
        this.from = from;
        this.to = to;
    }

    public int From {
        get {
            return from;
        }
    }

    public int To {
        get {
            return to;
        }
    }

    public int Range {
        get {
            return to - from;
        }
    }

    public int RandomInclusive {
        get {
            // Unity's int Random.Range excludes its maximum, so 1 is added: a range from 1 to 3
            // yields 1, 2 or 3 here, and only 1 or 2 from RandomExclusive.
            return UnityEngine.Random.Range(from, to + 1);
        }
    }

    public int RandomExclusive {
        get {
            return UnityEngine.Random.Range(from, to);
        }
    }
}
