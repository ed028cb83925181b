using System.Collections.Generic;

public static class IListExtensions {
  /// <summary>
  /// Shuffles the element order of the specified list.
  /// </summary>
  public static void Shuffle<T>(this IList<T> ts) {
    var count = ts.Count;
    // The last slot needs no swap. An empty or one-item list skips the loop.
    var last = count - 1;
    for (var i = 0; i < last; ++i) {
      // The int overload excludes count, so r is in [i, count - 1] and may equal i.
      var r = UnityEngine.Random.Range(i, count);
      var tmp = ts[i];
      ts[i] = ts[r];
      ts[r] = tmp;
    }
  }
}
