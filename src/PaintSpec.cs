/*
 * Holds a single paint cost value and has no behaviour.
 */
using UnityEngine;

public class PaintSpec {
  public int cost;

  public PaintSpec() {
  }

}
