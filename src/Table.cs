using System.Collections.Generic;

/// <summary>
/// A keyed table of values; a plain dictionary under the game's own name.
/// </summary>
public class Table<TKey, TValue> : Dictionary<TKey, TValue> {
}
